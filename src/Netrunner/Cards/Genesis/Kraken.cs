/*
 * Playable only if an agenda was stolen this turn; the runner picks a server with ICE, then the
 * corp picks one ICE there to trash.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Genesis
{
    public class Kraken : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.TurnHistory.Any<AgendaStolenRecord>());

            // OptionIds and EnabledOptions come from the same Servers sequence, so index i in each
            // list refers to the same server; servers without ICE are listed but disabled. The
            // next instruction reads the response back by the "KrakenChoice" key and casts it to
            // SelectServerResponse.
            AddPlayAbility().Instruction()
                .Choice("KrakenChoice", data => new SelectServerRequest
                {
                    DecidingPlayer = PlayerSide.Runner, OptionIds = data.GameState.Servers.Select(s => s.InstanceID).ToList(),
                    EnabledOptions = data.GameState.Servers.Select(s => s.Ice.Count > 0).ToList()
                })
                .Instruction()
                .Targets_CorpPicksOneOf(data => data.GameState.GetServerByID((data.DecisionResponses["KrakenChoice"] as SelectServerResponse).Choice).Ice)
                .Effects((data) => new TrashEffect(data.GetTarget()));
        }
    }
}
