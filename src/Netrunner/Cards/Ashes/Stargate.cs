/*
 * A once-per-turn click ability runs R&D; if the run succeeds, the breach is replaced. The runner
 * looks at the top three cards, reveals them, and trashes one that they choose.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Stargate : CardRules
    {
        public override void OnInstantiate()
        {
            // The linked trigger fires on a successful run only when the current server is R&D,
            // then registers the replacement generator.
            CardDefinitionUtilities.Instruction_RunRnD(CardDefinitionUtilities.OncePerTurn(AddPaidAbility(Costs.ONE_CLICK).Description("Run R&D. If successful, instead of accessing cards, reveal the top 3 cards of R&D. Trash 1 of the revealed cards. Use this ability only once per turn.")))
                .LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(data => data.GameState.CurrentServer is RnD).Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }

        Ability BreachReplacementGenerator()
        {
            // RnDTop(3) is called again at each step, so look, choice, reveal and trash all rely
            // on R&D's top three staying unchanged between the instructions.
            return CardDefinitionUtilities.Targets_RunnerPicksOneOf(CreateBreachReplacementTrigger().Instruction().Effects(data => new LookAtCardEffect(data.GameState.RnDTop(3), PlayerSide.Runner)).Instruction(), (dtData) => dtData.GameState.RnDTop(3))
                .Effects(data => new RulesEffect[] {
                    new RevealEffect(PlayerSide.Runner, data.GameState.RnDTop(3)),
                    new TrashEffect(data.GetTarget())
                });
        }
    }
}
