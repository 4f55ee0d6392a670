/*
 * Grants 1 extra memory while active, plus an interrupt that prevents 1 damage at the cost of
 * trashing 1 card chosen from the Runner's Rig.
 */
using Netrunner.Protocol;
using Newtonsoft.Json;
using Netrunner.Engine;

namespace Netrunner.Cards.DataAndDestiny
{
    public class Heartbeat : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(1));

            PaidInterruptAbility_PreventDamage(Costs.EffectCost.Trash(1,
                gs => gs.Rig, "Trash 1 of your installed cards").AsCosts(), 1);
        }
    }
}
