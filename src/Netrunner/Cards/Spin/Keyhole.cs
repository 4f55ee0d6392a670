/*
 * A click ability starts a run on R&D. A linked successful-run trigger, which fires only when the
 * current server is R&D, registers a breach replacement built by BreachReplacementGenerator in
 * place of the normal breach.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;
namespace Netrunner.Cards.Spin
{
    public class Keyhole : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_RunRnD(AddPaidAbility(Costs.ONE_CLICK).Description("Run R&D. If successful, instead of breaching R&D, look at the top 3 cards of R&D. Trash 1 of those cards, then the Corp shuffles R&D"))
                .LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition(data => data.GameState.CurrentServer is RnD)
                .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }

        /// <summary>
        /// Builds the replacement: the Runner looks at the top three R&amp;D cards, then, only if
        /// R&amp;D still has cards, picks one of those three to trash before R&amp;D is shuffled.
        /// </summary>
        private Ability BreachReplacementGenerator()
        {
            return CardDefinitionUtilities.Targets_RunnerPicksOneOf(CreateBreachReplacementTrigger().Instruction().Effects(data => new LookAtCardEffect(data.GameState.RnDTop(3), PlayerSide.Runner)).Instruction().InstructionCondition(dtData => dtData.GameState.RnD.Deck.Any()),
                dtData => dtData.GameState.RnDTop(3))
                .Effects(dtData => new RulesEffect[] { new TrashEffect(dtData.GetTarget()), new ShuffleEffect(CardInstanceZoneType.RnD) });
        }
    }
}
