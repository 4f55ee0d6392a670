/*
 * Defines one card's rules: on install it gets 2 power counters and deals 1 meat damage. The
 * Runner's maximum hand size grows by its current power counter count.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class HippocampicMechanocytes : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnInstall).Instruction()
                .Effects(data=> new RulesEffect[] 
                { 
                    new MoveCounterEffect(2, CounterType.Power, null, data.SourceCard),
                    new DamageEffect(1, DamageType.Meat)
                });

            // The amount is read from the counters whenever the state is checked, so counter
            // changes take effect at once. The Corp's hand size gets 0.
            AddStaticAbility(card => new MaxHandSizeModifierStateEffect(pd => pd.SideToModify == PlayerSide.Runner ? pd.CardSource.PowerCounters : 0));
        }
    }
}
