/*
 * Defines one card's rules: 1 core damage on install, and the Runner draws 1 card on the first
 * successful central-server run of each turn.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class ZenitChipJZ2MJ : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_Damage(AddTriggeredAbility(EventTrigger.OnInstall), 1, DamageType.Core, true);

            // Both TriggerConditions are chained, so each must hold: the run is on a central
            // server, and TurnHistory reports no successful central run yet.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition((data)=>data.GameState.CurrentServer is CentralServer)
                .TriggerCondition((data)=>!data.GameState.TurnHistory.SuccessfulCentralRun())
                .Instruction()
                .Effects(data=>new DrawCardsEffect(PlayerSide.Runner, 1));
        }
    }
}
