/*
 * Defines one card's rules: it gains a power counter whenever another Harmonic card is rezzed. The
 * number of "End the run" subroutines is kept equal to its power counters.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Echo : CardRules
    {
        public override void OnInstantiate()
        {
            // The condition checks the rezzed card's final subtypes, so Harmonic subtypes granted
            // by effects count too.
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnOtherRezzed).TriggerCondition(data => data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.Harmonic)),
                CounterType.Power, 1);
        }

        /// <summary>
        /// Matches VariableSubroutines to PowerCounters. For example, with 1 subroutine and 3
        /// counters, two are added. If counters then drop to 1, two are removed from the front.
        /// </summary>
        public override void DoHackySubroutineModification(CardInstance card)
        {
            int powerCounters = card.PowerCounters;
            while(card.VariableSubroutines.Count < powerCounters)
            {
                var newSub = CardDefinitionUtilities.Instruction_EndTheRun(CreateIndependentSubroutineAbility().Description("End the run"));
                card.VariableSubroutines.Add(newSub);
            }

            while(card.VariableSubroutines.Count > powerCounters)
            {
                card.VariableSubroutines.RemoveAt(0);
            }
        }
    }
}
