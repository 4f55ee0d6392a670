/*
 * An icebreaker for code gates that starts with a power counter, gains one for each code gate it
 * fully breaks, and spends one counter plus X credits to break X barrier subroutines.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.Liberation
    {
        //Lobisomem(Liberation 071)
        public class Lobisomem : CardRules
        {
            public override void OnInstantiate()
            {
                // The install counter makes the barrier ability usable right away.
                AddTriggeredAbility(EventTrigger.OnInstall)
                    .Instruction_PlaceCountersOnThis(CounterType.Power, 1);

                // Both conditions must hold: the broken ICE has the Code Gate subtype and this
                // card fully broke it.
                AddTriggeredAbility(EventTrigger.OnSubroutineBroken)
                    .TriggerCondition(data => data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.CodeGate))
                    .TriggerCondition_CardFullyBrokeIce()
                    .Instruction_PlaceCountersOnThis(CounterType.Power, 1);

                // This standard ability breaks code gates only; barriers go through the paid
                // ability below.
                StandardIcebreakingAbility(1, 1, Subtype.CodeGate);
                StandardPumpAbility(1, 2, RulesScope.Encounter);

                // X is chosen freely (XCredits accepts any context), and the subroutine choice
                // offers at most X unbroken subroutines; each chosen index becomes one break
                // effect. Example: X = 2 costs 2 credits and 1 counter and breaks two barrier
                // subroutines.
                CardDefinitionUtilities.IcebreakingConditions(
                    CardDefinitionUtilities.Interface(AddPaidAbility(new Costs { XCredits = ctx => true, PowerCounters = 1}).Description("Break X barrier subroutines."))
                    .Tag(AbilityTag.Icebreaking), Subtype.Barrier
                ).Instruction()
                .Choice("Subroutine", data => CardDefinitionUtilities.GenerateUnbrokenSubroutineChoice(data.X)(data))
                .Effects(data => data.GetTypedDecision<SelectSubroutinesResponse>("Subroutine").ChosenIndices.Select(index => new BreakSubroutineEffect(index)).ToArray());
            }
        }
    }
}
