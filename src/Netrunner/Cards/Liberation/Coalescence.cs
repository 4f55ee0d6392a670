/*
 * Loads 2 power counters on install and offers a paid ability usable only while the Runner is the
 * active player. It spends one power counter to give the Runner 2 credits.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class Coalescence : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCounters(EventTrigger.OnInstall, 2, CounterType.Power);
            AddPaidAbility(Costs.ONE_POWER_COUNTER).AbilityCondition(data => data.GameState.GetActivePlayer() == PlayerSide.Runner)
                            .Instruction()
                            .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 2));
        }
    }
}
