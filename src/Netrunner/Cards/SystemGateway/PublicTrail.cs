/*
 * Playable only if the last turn's history shows a successful run. If the Runner does not pay the
 * nested 8-credit cost, they take 1 tag.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6155
    public class PublicTrail : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.LastTurnHistory.SuccessfulRun());
            CardDefinitionUtilities.Instruction_NestedCreditCost(AddPlayAbility(), PlayerSide.Runner, 8).IfNotPaid()
            .Instruction().Effects(data => new TagsEffect(1));
        }
    }
}
