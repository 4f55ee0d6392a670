/*
 * Playable only after a virus counter was placed on a program this turn; adds 2 virus counters to
 * one such program.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Surge : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.TurnHistory.Any<TokenRecord>(tr => tr.Destination.IsProgram && tr.TokenType == CounterType.Virus));
            
            // The same TokenRecord filter is used in the play condition and in the target list, so
            // any program the condition counted is also a valid target. There is no Distinct, so a
            // program that received counters twice appears twice.
            AddPlayAbility().Instruction()
                .Targets_RunnerPicksOneOf(data => data.GameState.TurnHistory.Where<TokenRecord>(tr => tr.Destination.IsProgram && tr.TokenType == CounterType.Virus)
                    .Select(tr => tr.Destination).ToList())
                .Effects(data => new PlaceVirusCountersOnCardEffect(2, data.GetTarget()));
        }
    }
}
