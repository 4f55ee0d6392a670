/*
 * Ice that reveals the Runner's grip on each encounter and has a trace 3 subroutine that puts 1
 * power counter on itself. The Corp can spend a power counter to reveal the grip and trash one
 * card it picks.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Snoop : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnEncounter).Instruction().Effects(data => new RevealEffect(PlayerSide.Corporation, data.GameState.GetGripForRevealOrTrash()));
            CardDefinitionUtilities.Targets_CorpPicksOneOf(
                AddPaidAbility(Costs.ONE_POWER_COUNTER).Description("Reveal all cards in the Runner's grip. Trash 1 of those cards.").AbilityCondition(data => data.GameState.GripCountForRevealOrTrash > 0).Instruction(),
                data => data.GameState.GetGripForRevealOrTrash()

                ).Effects(data => new TrashEffect(data.GetTarget()));

            CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility("Trace(3) – If successful, place 1 power counter on Snoop."), 3, data => new MoveCounterEffect(1, CounterType.Power, null, data.SourceCard));
        }
    }
}
