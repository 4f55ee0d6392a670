/*
 * Defines a one-per-deck agenda whose optional score trigger loops on the "install" label. Each
 * pass offers cost-free Corp installs from Archives or HQ plus a pass option, and the loop ends
 * when the Corp passes. InstallFromArchivesOrHQRTA reads the turn history to count installs made
 * by this ability since its latest use. It allows at most three such installs and sends every
 * install after the first to the first one's server.
 */
using System.Collections.Generic;
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;
using System;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class DirectorHaasPetProject : CardRules
        {
            public override void OnInstantiate()
            {
                AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnScore })
                    .Optional()
                    .Instruction()
                    .Label("install")
                    .ResolutionTimeActions(InstallFromArchivesOrHQRTA)
                    .OnRta((data, actionTaken) => data.Store("done", actionTaken.Type == PlayerActionType.PassPriority))
                    .Goto((data) => data.Retrieve<bool>("done") ? "end" : "install");
            }

            private AvailableAction[] InstallFromArchivesOrHQRTA(AbilityInvocationData data)
            {
                var cardsToChooseFrom = data.GameState.Archives.Discard.Concat(data.GameState.HQ.Hand)
                    .Where(card => card.CorpInstallable);
                // Last with a predicate throws when no record of this ability's use exists, so the
                // activation must already be in the turn history.
                AbilityUsedRecord mostRecentHaasActivation = data.GameState.TurnHistory.OfType<AbilityUsedRecord>().Last(r => r.AbilityUsed == data.SourceAbility);
                var installRecordsSinceMostRecentHaasActivation = data.GameState.TurnHistory.OfType<InstallRecord>().Where(r => r.AbilityActivationSource.Ability == data.SourceAbility).Where(r => r.Timestamp > mostRecentHaasActivation.Timestamp);

                var actions = new List<AvailableAction>();
                // For example, after two installs one more is offered, and after three only the
                // pass option remains.
                if (installRecordsSinceMostRecentHaasActivation.Count() < 3)
                {
                    // The first install targets a RemoteServer built with -1, and later installs
                    // reuse the first install's target server.
                    var server = installRecordsSinceMostRecentHaasActivation.FirstOrDefault()?.TargetServer ?? new RemoteServer(null, -1);
                    actions = cardsToChooseFrom.Select(card => new AvailableAction
                    {
                        Type = PlayerActionType.InstallCorp,
                        Card1 = card,
                        Server = server,
                        IgnoreInstallCosts = true
                    }).ToList<AvailableAction>();
                }

                return actions
                    .Append(
                    new AvailableAction
                    {
                        Type = PlayerActionType.PassPriority
                    }).ToArray();
            }

            public override int GetLimitPerDeck()
            {
                return 1;
            }
        }
    }
}
