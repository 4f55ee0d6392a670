/*
 * A play effect in which the Corporation draws 3 cards, then picks exactly 2 cards from HQ to put
 * into R&D.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6150
    public class Sprint : CardRules
    {
        public override void OnInstantiate()
        {
            // The move is listed before the shuffle, so the two returned cards end up shuffled
            // into R&D.
            AddPlayAbility().Instruction().Effects(data => new DrawCardsEffect(PlayerSide.Corporation, 3))
            .Instruction().Targets(data => new TargetDefinition()
            {
                ChoosingPlayer = PlayerSide.Corporation, Min = 2, Max = 2, ValidTargets = data.GameState.HQ.Hand
            })
            .Effects(
                data => new RulesEffect[] { new MoveCardsEffect(data.GetTargetList(), CardInstanceZoneType.RnD, false), new ShuffleEffect(CardInstanceZoneType.RnD) }
            );
        }
    }
}
