/*
 * At the start of the Runner's turn, reveals the first card of the R&D deck, then the Corp chooses
 * whether to draw it.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;
namespace Netrunner.Cards.Spin
{
    public class WomanintheRedDress : CardRules
    {
        public override void OnInstantiate()
        {
            // The reveal runs only when R&D has a card. In DrawCardChoice, option 0 yields a
            // one-card Corp draw, while option 1 yields an empty effect array, so declining
            // changes nothing.
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).AutoTrigger(AutoTriggerStep.Information).Instruction().InstructionCondition(data => data.GameState.RnD.Deck.Count > 0).Effects(data => new RevealEffect(PlayerSide.Runner, data.GameState.RnD.Deck[0]))
                .Instruction().Choice("DrawCardChoice", data => new SelectSimpleOptionRequest() { DecidingPlayer = PlayerSide.Corporation, Minimum = 1, Maximum = 1, Options = new List<string>() { "Draw revealed card", "Decline" }, EnabledOptions = new List<bool>() { true, true } }).Effects(data => data.GetTypedDecision<SelectSimpleOptionResponse>("DrawCardChoice").ChosenIndices[0] == 0 ? new RulesEffect[] { new DrawCardsEffect(PlayerSide.Corporation, 1) } : new RulesEffect[] { });
        }
    }
}
