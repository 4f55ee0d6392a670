/*
 * When the Runner takes core damage and the turn history shows no core damage taken, the Runner
 * may draw one card and sabotage 2.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class EsaAfontovEcoInsurrectionist : CardRules
    {
        public override void OnInstantiate()
        {
            // The sabotage amount 2 is given both to Choice_Sabotage and to Effect_Sabotage, so
            // changing one means changing the other.
            CardDefinitionUtilities.Choice_Sabotage(AddTriggeredAbility(EventTrigger.OnDamage).TriggerCondition(data => data.TriggerParameters.DamageType == DamageType.Core)
                .TriggerCondition(data => data.GameState.TurnHistory.TotalCoreDamageTaken() == 0)
                .Optional()
                .Instruction(), 2).Effects(data => new RulesEffect[] { new DrawCardsEffect(PlayerSide.Runner, 1), CardDefinitionUtilities.Effect_Sabotage(data, 2) });
        }
    }
}
