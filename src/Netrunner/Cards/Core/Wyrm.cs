/*
 * Has three paid abilities: a 3-credit subroutine break, a 1-credit -1 strength on the encountered
 * ICE for the encounter, and a standard encounter-scoped pump.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Wyrm : CardRules
    {
        public override void OnInstantiate()
        {
            // The break is offered only at final strength 0 or lower. For example, a strength-2
            // ICE needs two 1-credit reductions before it becomes available.
            CardDefinitionUtilities.IcebreakingInstruction(CardDefinitionUtilities.Interface(CardDefinitionUtilities.IcebreakingConditions(AddPaidAbility(Costs.FromCredits(3)).Description("Break subroutine on a piece of ice with 0 or less strength.").Tag(AbilityTag.Icebreaking))), 1).AutoBreak(1)
                .AbilityCondition(d => { return 0 >= d.GameState.EncounteredIce.GetFinalStrength(); });
            CardDefinitionUtilities.Interface(AddPaidAbility(Costs.FromCredits(1))
                .Description("The ice you are encountering gets -1 strength for the remainder of the encounter.)")).Instruction().Effects(data => { return StateCreationEffect.CreateStrengthMod(RulesScope.Encounter, -1, data.GameState.EncounteredIce); });
            StandardPumpAbility(1, 1, RulesScope.Encounter);
        }
    }
}
