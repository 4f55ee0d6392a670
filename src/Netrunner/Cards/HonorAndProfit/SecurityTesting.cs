/*
 * Lets the Runner pick a server at the start of each turn and gain 2 credits through a breach
 * replacement on a qualifying successful run there. The choice is stored as turn-scoped local data
 * on this card, and GetChosenServer reads it back for the trigger conditions.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.HonorAndProfit
{
    public class SecurityTesting : CardRules
    {
        public override void OnInstantiate()
        {
            //    At the start of your turn, if you have not already chosen a server, choose one.  The first time you access that server on this turn, you may first gain 2 <credits>.
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).Optional().Instruction().Choice("SecurityTestingChoice", (data) => new SelectServerRequest{ DecidingPlayer = PlayerSide.Runner, OptionIds = data.GameState.Servers.Select((s) => s.InstanceID).ToList(), EnabledOptions = data.GameState.Servers.Select((s) => true).ToList()})
                .Effects((data) => new StoreLocalDataEffect(data.SourceCard, "chosen_server_id", data.GetTypedDecision<SelectServerResponse>("SecurityTestingChoice").Choice, RulesScope.Turn));
            // Both conditions must hold: the run's server matches the stored choice, and this
            // turn's history records exactly one successful run ending at that server.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition((data) => data.GameState.CurrentServer == GetChosenServer(data)).TriggerCondition((data) => data.GameState.TurnHistory.CountWhere<RunEndRecord>((rr) => rr.SuccessState == RunSuccessState.Successful && rr.FinalTarget == GetChosenServer(data)) == 1).Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }

        /// <summary>
        /// Builds the replacement registered above, which gives the Runner 2 credits.
        /// </summary>
        private Ability BreachReplacementGenerator()
        {
            return CreateBreachReplacementTrigger().Instruction().Effects((data) => new GainCreditsEffect(PlayerSide.Runner, 2));
        }
        private Server GetChosenServer(AbilityInvocationData data)
        {
            // With no stored choice it returns null, so the server comparison uses null.
            if (data.SourceCard.HasLocalData("chosen_server_id") == false)
                return null;

            int chosenServerId = data.SourceCard.RetrieveLocalData<int>("chosen_server_id");
            return data.GameState.GetServerByID(chosenServerId);
        }
    }
}
