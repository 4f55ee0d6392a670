/*
 * Defines a Code Gate breaker with three abilities. A once-per-run X-credit ability lets the
 * player pick X unbroken subroutines and breaks each one. A standard Code Gate break works only
 * with 3 or more virtual resources in the rig, and a standard pump follows.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// NEW CARD: UTAE code gate reader + once per run break back end of C_G subs.
    /// </summary>
    public class Utae : CardRules
    {
        public override void OnInstantiate()
        {
            Ability abil = CardDefinitionUtilities.Interface(
                                CardDefinitionUtilities.IcebreakingConditions(
                                        AddPaidAbility(new Costs() { XCredits = ctx => true })
                                            .Description("Break X code gate subroutines. Use this ability only once per run.")
                                            .Tag(AbilityTag.Icebreaking), new[] { Subtype.CodeGate }))
                .Instruction();
            // The choice is stored under "Subroutine" and read back by that same key, so both
            // strings must match. Each chosen index becomes its own BreakSubroutineEffect.
            CardDefinitionUtilities.OncePerRun(
                abil.Choice("Subroutine", data => CardDefinitionUtilities.GenerateUnbrokenSubroutineChoice(data.X).Invoke(data))
                .Effects(data => data.GetTypedDecision<SelectSubroutinesResponse>("Subroutine")
                .ChosenIndices
                .Select(index => (RulesEffect) new BreakSubroutineEffect(index)).ToArray()));

            StandardIcebreakingAbility(1, 1, new[] { Subtype.CodeGate })
                .AbilityCondition(data => data.GameState.Rig.Count(ci => ci.IsVirtualResource) >= 3);
            StandardPumpAbility(1, 1);
        }
    }
}
