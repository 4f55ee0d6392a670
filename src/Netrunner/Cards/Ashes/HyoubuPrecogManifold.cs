/*
 * Defines a card that has the Corporation pick a server when played and stores that server's id in
 * the card's local data. Each successful run on that server then starts a psi game, and a separate
 * triggered ability ends the run when the psi bids differ. getChosenServer turns the stored id
 * back into a server.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Ashes
{
    public class HyoubuPrecogManifold : CardRules
    {
        public override void OnInstantiate()
        {
        	PlayRestriction_NoActiveLockdown();

            AddPlayAbility().Instruction()
            .Choice("HyoubuPrecogManifoldChoice", 
                (data) => new SelectServerRequest {
                    DecidingPlayer = PlayerSide.Corporation,
                    OptionIds = data.GameState.Servers.Select(s => s.InstanceID).ToList(),
                    EnabledOptions = data.GameState.Servers.Select(s => true).ToList(),
                })
            .Effects(data => new StoreLocalDataEffect(data.SourceCard, "chosen_server_id", 
                data.GetTypedDecision<SelectServerResponse>("HyoubuPrecogManifoldChoice").Choice));

            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
            .TriggerCondition(data => data.TriggerParameters.SubjectRun.CurrentTarget == getChosenServer(data))
            .Instruction()
            .Effects(data => new PsiEffect());

            CardDefinitionUtilities.Instruction_EndTheRun(TriggeredAbility_ThisCard_PsiDifferent());
        }

        /// <summary>
        /// Returns null when no server has been stored yet. Otherwise it reads the stored integer
        /// id and looks the server up with GetServerByID.
        /// </summary>
        internal static Server getChosenServer(AbilityInvocationData data)
        {
            if (!data.SourceCard.HasLocalData("chosen_server_id"))
            {
                return null;
            }

            int id = data.SourceCard.RetrieveLocalData<int>("chosen_server_id");

            return data.GameState.GetServerByID(id);
        }
    }
}
