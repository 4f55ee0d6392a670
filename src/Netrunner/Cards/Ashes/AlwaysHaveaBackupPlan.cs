/*
 * Sets up a play ability that starts a run on any server, with two linked triggers. If that run
 * ends unsuccessfully, the runner may start a new run on the same server with additional costs
 * ignored. During a later encounter, the ice is bypassed if it matches the last ice encountered on
 * the most recent run started by this card's play ability, which is looked up in the turn history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class AlwaysHaveaBackupPlan : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility())
                .LinkedTriggeredAbility(new[] { EventTrigger.OnRunEnded })
                .TriggerCondition(dtData => dtData.TriggerParameters.SubjectRun.SuccessState == RunSuccessState.Unsuccessful)
                .Optional().Instruction().ResolutionTimeActions(data => new[]{new AvailableAction
                        {
                            Type = PlayerActionType.Run,
                            Server = data.TriggerParameters.SubjectRun.CurrentTarget,
                            IgnoreAdditionalCosts = true
                        }
                    }
                )
                .LinkedTriggeredAbility(new[] { EventTrigger.OnOtherEncountered })
                .TriggerCondition(data => data.TriggerParameters.SubjectCard == FindLastIceEncounteredOnPreviousRun(data))
                .Instruction().Effects(data => new BypassEffect());
        }

        private CardInstance FindLastIceEncounteredOnPreviousRun(AbilityInvocationData data)
        {
            // Keeps only run-end records of runs sourced from this card's play ability; the last
            // one is taken as the previous run.
            List<RunEndRecord> records = data.GameState.TurnHistory.Where<RunEndRecord>(r => r.Run.AbilitySource?.Data?.SourceCard == data.SourceCard && r.Run.AbilitySource?.Ability?.AbilityType == AbilityType.Play);
            Run lastRun = records.Last().Run;
            // The last encounter record of that run is its most recent encounter.
            IceEncounteredRecord lastIceEncounteredRecordOnPreviousRun = data.GameState.TurnHistory.Where<IceEncounteredRecord>(r => r.Encounter.SourceRun == lastRun)
                .Last();
            return lastIceEncounteredRecordOnPreviousRun.Encounter.EncounteredIce;
        }
    }
}
