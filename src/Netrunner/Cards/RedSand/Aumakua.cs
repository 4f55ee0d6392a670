/*
 * This icebreaker's strength grows with its virus counters. It gains one counter when exposed, and
 * one at the end of a breach in which the Runner neither trashed nor stole a card accessed in that
 * breach.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.RedSand
{
    public class Aumakua : CardRules
    {
        public override void OnInstantiate()
        {
            // The strength bonus equals the current virus counters, so 3 counters add 3.
            StaticAbility_ModifyOwnStrength(pData => pData.CardSource.VirusCounters);

            AddTriggeredAbility(EventTrigger.OnExposed).Instruction_PlaceCountersOnThis(CounterType.Virus, 1);

            AddTriggeredAbility(EventTrigger.OnBreachEnd).AbilityCondition(DidNotStealOrTrashAccessedCardThisBreach)
                .Instruction_PlaceCountersOnThis(CounterType.Virus, 1);

            StandardIcebreakingAbility(1, 1);
        }

        /// <summary>
        /// Records after the latest BreachRecord are scanned. A trash returns false only if it came
        /// from access (by reason or by an access ability) and hit a card accessed in this breach.
        /// A stolen agenda that was accessed also returns false.
        /// </summary>
        private bool DidNotStealOrTrashAccessedCardThisBreach(AbilityInvocationData data)
        {
            var breachTimestamp = data.GameState.TurnHistory.LastOfTypeOrNull<BreachRecord>().Timestamp;

            var cardAccessedRecords = data.GameState.TurnHistory.Where<CardAccessedRecord>(r => r.Timestamp > breachTimestamp);
            var trashRecords = data.GameState.TurnHistory.Where<TrashRecord>(r => r.Timestamp > breachTimestamp);
            var agendaStolenRecords = data.GameState.TurnHistory.Where<AgendaStolenRecord>(r => r.Timestamp > breachTimestamp);

            List<CardInstance> cardsAccessed = cardAccessedRecords.Select(r => r.CardAccessed).ToList();

            foreach (var trashRecord in trashRecords)
            {
                if (trashRecord.Reason == TrashReason.Access ||
                    trashRecord.AbilityActivationSource?.Ability?.IsAccessAbility == true)
                {
                    if (cardsAccessed.Contains(trashRecord.TrashedCard))
                        return false;
                }
            }

            foreach (var agendaStolenRecord in agendaStolenRecords)
            {
                if (cardsAccessed.Contains(agendaStolenRecord.OriginalCard))
                    return false;
            }

            return true;
        }
    }
}
