/*
 * Loads two power counters on install and removes the card from the game once none remain. Once
 * per turn, the Runner may spend a power counter to bypass an encountered card of strength 3 or
 * less. Under threat 4, removing this card from the game bypasses it instead.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.Spin
{
    public class Malandragem : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCounters(EventTrigger.OnInstall, 2, CounterType.Power);
            WhenCountersEmpty_RemoveFromGame(CounterType.Power);
            // First ability
            CardDefinitionUtilities.Instructions_NestedCost_Effect(CardDefinitionUtilities.OncePerTurn(AddTriggeredAbility(EventTrigger.OnOtherEncountered))
                .AbilityCondition(data => data.TriggerParameters.SubjectCard.GetFinalStrength() <= 3).Optional(), data => Costs.ONE_POWER_COUNTER, data => new BypassEffect());
            // Second ability
            CardDefinitionUtilities.Instruction_NestedCost(CardDefinitionUtilities.Threat(AddTriggeredAbility(EventTrigger.OnOtherEncountered), 4), data => Costs.REMOVE_THIS_FROM_GAME).IfPaid().Instruction().Effects(data => new BypassEffect());
        }
    }
}
