/*
 * For a click, the Runner picks one rezzed ice, then one of three subtype options; a
 * subtype-modifier state for that subtype is created with run scope.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;
namespace Netrunner.Cards.Spin
{
    public class Paintbrush : CardRules
    {
        public override void OnInstantiate()
        {
            // The option strings and the Subtype list share order, so ChosenIndices[0] maps
            // straight across: index 1 picks CodeGate. Reordering one list without the other
            // changes the subtype granted.
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddPaidAbility(Costs.ONE_CLICK).Description("Choose a rezzed piece of ice. That ice gains sentry, code gate or barrier until the end of the next run this turn.").Instruction(),
                data => data.GameState.GetRezzedIce())
                .Choice("PaintbrushChoice", data => new SelectSimpleOptionRequest() { DecidingPlayer = PlayerSide.Runner, Minimum = 1, Maximum = 1, Options = new List<string>() { "Sentry", "Code Gate", "Barrier" }, EnabledOptions = new List<bool>() { true, true, true } })
                
                .Effects(data => new StateCreationEffect(new SubtypeModiferState(new List<Subtype>() { Subtype.Sentry, Subtype.CodeGate, Subtype.Barrier }[data.GetTypedDecision<SelectSimpleOptionResponse>("PaintbrushChoice").ChosenIndices[0]]), RulesScope.Run));
        }
    }
}
