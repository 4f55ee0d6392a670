/*
 * Sets up a code-gate icebreaking ability, a pump ability, and an install trigger. On install, the
 * Runner picks a server, and its instance ID is stored on the card. The break ability's condition
 * reads that ID back and compares it with the current server.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class CyberCypher : CardRules
        {
            public override void OnInstantiate()
            {
                StandardIcebreakingAbility(1, 1, Subtype.CodeGate)
                    .AbilityCondition((data) => data.GameState.CurrentServer.InstanceID == GetChosenServer(data));
                StandardPumpAbility(1, 1);
                // Every server is listed as an enabled option. The pick is saved under the same
                // key that GetChosenServer reads.
                AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnInstall })
                    .Instruction()
                    .Choice((data) => new SelectServerRequest()
                    {
                        DecidingPlayer = PlayerSide.Runner,
                        OptionIds = data.GameState.Servers.Select(s => s.InstanceID).ToList(),
                        EnabledOptions = data.GameState.Servers.Select(s => true).ToList()
                    })
                    .Effects((data) => new StoreLocalDataEffect(data.SourceCard, "chosen_server_id", data.GetChosenServerId(), RulesScope.None));
            }

            private int GetChosenServer(AbilityInvocationData data)
            {
                if (!data.SourceCard.HasLocalData("chosen_server_id"))
                {
                    // Returning -1 when nothing is stored keeps the read off a missing key.
                    return -1;
                }

                return data.SourceCard.RetrieveLocalData<int>("chosen_server_id");
            }
        }
    }
}
