/*
 * Defines one card's rules: an optional rez trigger that, only when rezzed in the server being run
 * and only after trashing 1 card from HQ, deals 2 net damage; plus one subroutine dealing 1 net
 * damage.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Anemone : CardRules
    {
        public override void OnInstantiate()
        {
            // The trash cost wraps the rez trigger, and IfPaid gates the damage instruction so
            // that declining or failing the cost skips the damage.
            CardDefinitionUtilities.Instruction_Damage(
                CardDefinitionUtilities.Instruction_NestedEffectCost
                (
                    AddTriggeredAbility(EventTrigger.OnRez)
                    .Optional()
                    .TriggerCondition(data=>data.GameState.CurrentServer == data.SourceCard.Server),
                    Costs.EffectCost.Trash(1, gs => gs.HQ.Hand, "Trash 1 card from HQ ")
                ).IfPaid(),
                2, DamageType.Net, true);

            Subroutine_Damage(1, DamageType.Net, true);
        }
    }
}
