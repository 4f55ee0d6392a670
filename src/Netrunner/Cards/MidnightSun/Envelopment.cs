/*
 * Defines one card's rules: it gets 4 power counters on rez and loses 1 at the start of each Corp
 * turn. Its subroutines are one "End the run" per power counter, followed by a final "Trash this
 * card" subroutine.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Envelopment : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnRez),
                CounterType.Power, 4);

            // Passing null as the destination removes the counter instead of moving it. The
            // trigger fires automatically during the RemoveCounters step.
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
                .AutoTrigger(AutoTriggerStep.RemoveCounters)
                .Instruction()
                .Effects(data=>new MoveCounterEffect(1, CounterType.Power, data.SourceCard, null));
        }

        /// <summary>
        /// Keeps the trash subroutine last and the ETR count equal to PowerCounters. For example,
        /// with 4 counters and an empty list, the trash subroutine is added first, then 4 ETRs are
        /// inserted before it, giving 5 entries.
        /// </summary>
        public override void DoHackySubroutineModification(CardInstance card)
        {
            // Creates the trash subroutine only when the list is empty, so it is added once. The
            // count arithmetic below relies on it being the last entry.
            if (card.VariableSubroutines.Count == 0)
            {
                var trashSub = CreateIndependentSubroutineAbility().Description("Trash this card")
                    .Instruction().Effects(data => new TrashEffect(data.SourceCard));

                card.VariableSubroutines.Add(trashSub);
            }

            int powerCounters = card.PowerCounters;
            while (card.VariableSubroutines.Count-1 < powerCounters)
            {
                var newSub = CardDefinitionUtilities.Instruction_EndTheRun(CreateIndependentSubroutineAbility().Description("End the run"));
                // Inserting at Count-1 places the new ETR just before the trash subroutine.
                card.VariableSubroutines.Insert(card.VariableSubroutines.Count-1, newSub);
            }

            while (card.VariableSubroutines.Count-1 > powerCounters)
            {
                // Removing at Count-2 takes out the last ETR and leaves the trailing trash
                // subroutine in place. For example, dropping from 4 to 3 counters turns 5 entries
                // into 4.
                card.VariableSubroutines.RemoveAt(card.VariableSubroutines.Count - 2);
            }
        }
    }
}
