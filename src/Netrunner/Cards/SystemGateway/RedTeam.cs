/*
 * A resource loaded with 12 credits on install and trashed once emptied. Its click ability runs a
 * central server not yet run this turn, and success pays 3 credits from the card.
 * GetCentralsNotRun feeds the ability's condition, the run choices and the success check.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Netrunner.Cards.SystemGateway
{
    // ID 6128
    public class RedTeam : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCredits(EventTrigger.OnInstall, 12);
            WhenCreditsEmpty_Trash();
            // The ability is offered only while some central is unrun. The success check also
            // accepts the run's initial target, since that run's own start record may already
            // remove it from GetCentralsNotRun.
            CardDefinitionUtilities.Instruction_RunOneOf(
            AddPaidAbility(Costs.ONE_CLICK).Description("Run a central server you have not run this turn. If successful, take 3{credit} from this resource.").AbilityCondition(data => GetCentralsNotRun(data).Count > 0),
            data => GetCentralsNotRun(data))
            .LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun).
            AbilityCondition(dtData => dtData.GameState.CurrentServer == dtData.TriggerParameters.SubjectRun.InitialTarget || GetCentralsNotRun(dtData).Contains(dtData.GameState.CurrentServer)).
            Instruction().Effects(dtData => new TakeCreditsFromCardEffect(PlayerSide.Runner, 3, dtData.SourceCard));
        }

        /// <summary>
        /// Looks for a RunStartRecord whose InitialTarget is each central. After a run on HQ it
        /// returns R&amp;D and Archives, and after runs on all three it returns an empty list.
        /// </summary>
        private static List<Server> GetCentralsNotRun(AbilityInvocationData data)
        {
            var servers = new List<Server>();
            if (!data.GameState.TurnHistory.Any<RunStartRecord>(rsr => rsr.InitialTarget is HQ))
            {
                servers.Add(data.GameState.HQ);
            }
            if (!data.GameState.TurnHistory.Any<RunStartRecord>(rsr => rsr.InitialTarget is RnD))
            {
                servers.Add(data.GameState.RnD);
            }
            if (!data.GameState.TurnHistory.Any<RunStartRecord>(rsr => rsr.InitialTarget is Archives))
            {
                servers.Add(data.GameState.Archives);
            }
            return servers;
        }
    }
}
