/*
 * Card rules with two abilities. The first is an optional trigger on a group trash: when the group
 * has cards that came from grip or stack and TurnHistory has no earlier trash of such a card, the
 * runner may move one of those cards to the stack. The second is a paid ability that removes this
 * card from the game and moves a chosen heap card to the stack.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class BufferDrive : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnGroupTrashed)
                .TriggerCondition(data => IsFirstTimeOneOrMoreCardsFromStackOrGripTrashed(data))
                .Optional()
                .Instruction()
                .Targets_RunnerPicksOneOf(data => GetTrashedCardsThatCameFromStackOrGrip(data))
                .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Stack));

            // Any heap card may be chosen, and moveToFront is false, so the card does not go to
            // the front of the stack.
            AddPaidAbility(Costs.REMOVE_THIS_FROM_GAME)
                .Instruction()
                .Targets_RunnerPicksOneOf(data => data.GameState.Heap)
                .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Stack, moveToFront: false));
        }
        
        private IEnumerable<CardInstance> GetTrashedCardsThatCameFromStackOrGrip(AbilityInvocationData data)
        {
            List<CardInstance> ret = new List<CardInstance>();
            // OriginalCardList and SubjectCardList are read by the same index, so the two lists
            // must be parallel. The zone test uses the original entry, but the subject entry is
            // returned. For example, originals with LastZone Grip, Heap and Stack give the
            // subjects at indices 0 and 2.
            for (int i = 0; i < data.TriggerParameters.OriginalCardList.Count; i++)
            {
                if (data.TriggerParameters.OriginalCardList[i].LastZone == CardInstanceZoneType.Grip ||
                    data.TriggerParameters.OriginalCardList[i].LastZone == CardInstanceZoneType.Stack)
                {
                    ret.Add(data.TriggerParameters.SubjectCardList[i]);
                }
            }
            return ret;
        }

        private bool IsFirstTimeOneOrMoreCardsFromStackOrGripTrashed(AbilityInvocationData data)
        {
            // This is true only when TurnHistory has no TrashRecord for a card that last sat in
            // grip or stack, and the current group has at least one card from grip or from stack.
            return !data.GameState.TurnHistory.Any<TrashRecord>(tr => tr.TrashedCard.LastZone == CardInstanceZoneType.Grip || tr.TrashedCard.LastZone == CardInstanceZoneType.Stack)
                && (data.TriggerParameters.OriginalCardList.Any(c => c.LastZone == CardInstanceZoneType.Grip)
                ||data.TriggerParameters.OriginalCardList.Any(c => c.LastZone == CardInstanceZoneType.Stack));
        }
    }
}
