/*
 * Defines one card's rules: 3 power counters loaded on install, and the card is trashed once they
 * run out. Each break use costs 1 counter and breaks up to 2 subroutines, but only after a
 * subroutine has already been broken in the current encounter.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class PoisonVial : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCounters(EventTrigger.OnInstall, 3, CounterType.Power);

            WhenCountersEmpty_Trash(CounterType.Power);

            var ability = AddPaidAbility(Costs.ONE_POWER_COUNTER)
                .Description("Break up to 2 subroutines. Use this ability only if you have already broken a subroutine during this encounter.")
                .Tag(AbilityTag.Icebreaking);

            // BrokeSubThisEncounter is added as an extra condition on top of the normal
            // icebreaking conditions.
            CardDefinitionUtilities.IcebreakingInstruction(
                CardDefinitionUtilities.IcebreakingConditions(ability).AbilityCondition(BrokeSubThisEncounter), 2)
                .AutoBreak(2);
        }

        /// <summary>
        /// Takes the latest IceEncounteredRecord as the current encounter. It returns true if any
        /// SubroutineBrokenRecord has a later timestamp, which covers breaks made by any card.
        /// </summary>
        private bool BrokeSubThisEncounter(AbilityInvocationData data)
        {
            var thisEncounter = data.GameState.TurnHistory.OfType<IceEncounteredRecord>().Last();
            return data.GameState.TurnHistory
                .Any<SubroutineBrokenRecord>(r => r.Timestamp > thisEncounter.Timestamp);
        }
    }
}
