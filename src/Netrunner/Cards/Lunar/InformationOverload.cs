/*
 * On encounter, runs a trace of base 1 with a one-tag effect. The card's variable subroutines are
 * resized to match the Runner's tag count, and each one makes the Runner trash one installed card
 * of their choice.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Lunar
{
    public class InformationOverload : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnEncounter)
                .Instruction_Trace(1, data => new TagsEffect(1));
        }

        public override void DoHackySubroutineModification(CardInstance card)
        {
            int target = card.GameState.Tags;
            // Adds new subroutines until the count reaches the tag count. With 0 tags, no
            // subroutines are added.
            while(card.VariableSubroutines.Count < target)
            {
                var newSub = CreateIndependentSubroutineAbility()
                               .Description("The Runner trashes 1 of his or their installed cards.")
                               .Instruction()
                               .Targets_RunnerPicksOneOf(data => data.GameState.Rig)
                               .Effects(data => new TrashEffect(data.GetTarget()));
                card.VariableSubroutines.Add(newSub);
            }
            // Extra subroutines are trimmed from the front. For example, 3 subroutines with 1 tag
            // remove index 0 twice.
            while (card.VariableSubroutines.Count > target)
            {
                card.VariableSubroutines.RemoveAt(0);
            }
        }


    }
}
