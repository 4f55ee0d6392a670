/*
 * A 1-credit ability breaks one subroutine, then creates a run-scoped state allowing zero
 * accesses, so one use blocks all access for the rest of that run; a 1-credit pump lasts the
 * encounter.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.OrderAndChaos
{
    public class Eater : CardRules
    {
        public override void OnInstantiate()
        {
            AddPaidAbility(Costs.FromCredits(1))
                .Description("Break 1 subroutine. You cannot access cards for the remainder of this run.")
                .Tag(AbilityTag.Icebreaking)
                .IcebreakingConditions()
                .Interface()
                .IcebreakingInstruction()
                .AutoBreak(1)
                .Instruction()
                .Effects(data => new StateCreationEffect(new CannotAccessMoreThanState(0), RulesScope.Run));
            StandardPumpAbility(1, 1, RulesScope.Encounter);
        }
    }
}
