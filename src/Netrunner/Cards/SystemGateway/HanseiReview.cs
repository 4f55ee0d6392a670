/*
 * A play effect that gives the Corporation 10 credits, then has the Corporation trash one card it
 * picks from HQ.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6156
    public class HanseiReview : CardRules
    {
        public override void OnInstantiate()
        {
            // The trash step runs only when HQ holds a card, so an empty hand skips the pick.
            var e = AddPlayAbility().Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 10))
            .Instruction().InstructionCondition(data => data.GameState.HQ.Hand.Count > 0);
            CardDefinitionUtilities.Targets_CorpPicksOneOf(e, data => data.GameState.HQ.Hand).Effects(
                data => new TrashEffect(data.GetTarget())
            );
        }
    }
}
