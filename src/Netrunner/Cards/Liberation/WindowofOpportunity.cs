using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Liberation
{
    public class WindowofOpportunity : CardRules
    {
        public override void OnInstantiate()
        {
            // Install a program or a piece of hardware from your grip, then run any server.
            CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility()
                .Instruction()
                .ResolutionTimeActions(WindowOfOpportunityInstallRTA));
            
            // At the start of a run, the Runner chooses 1 rezzed Ice protecting the attacked server.
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddTriggeredAbility(new[] { EventTrigger.OnRunBegin }).Instruction(),
                data => data.GameState.GetRezzedIce().Where(ice => ice.Server == data.TriggerParameters.SubjectRun.CurrentTarget))
                .Effects(data => new RulesEffect[]
                {
                    // Derez it.
                    new DerezEffect(data.GetTarget()),
                    // Remember the derezzed Ice on this card.
                    new StoreLocalDataEffect(data.SourceCard, "derezzed_ice", data.GetTarget(), RulesScope.None)
                });

            // At the end of the run, the Corporation may rez that Ice, ignoring all costs.
            AddTriggeredAbility(new []{ EventTrigger.OnRunEnded })
                .Instruction()
                .ResolutionTimeActions(PlayerSide.Corporation, WindowOfOpportunityCorpRezRTA);
        }

        /// <summary>
        /// Every program or hardware in the grip is offered, plus a pass option so installing stays
        /// optional.
        /// </summary>
        private AvailableAction[] WindowOfOpportunityInstallRTA(AbilityInvocationData data)
        {
            return data.GameState.GetGripForPlayOrInstall()
                .Where(ci => ci.IsProgramOrHardware)
                .Select(ci => new AvailableAction()
                {
                    Type = PlayerActionType.InstallRunner,
                    Card1 = ci
                })
                .Append(AvailableActionHelpers.AvailableAction_PassPriority())
                .ToArray();
        }

        private AvailableAction[] WindowOfOpportunityCorpRezRTA(AbilityInvocationData data)
        {
            // This is null when the run-begin trigger stored nothing, and the Corp then gets no
            // choice.
            CardInstance derezzedIce = data.SourceCard.RetrieveLocalDataOrDefault<CardInstance>("derezzed_ice");
            if (derezzedIce == null)
            {
                return Array.Empty<AvailableAction>();
            }

            return new []
            {
                new AvailableAction()
                {
                    // IgnoreAllCosts together with the pass option lets the Corp rez it for free
                    // or decline.
                    Type = PlayerActionType.Rez,
                    Card1 = derezzedIce,
                    IgnoreAllCosts = true
                },
                AvailableActionHelpers.AvailableAction_PassPriority()
            };
        }
    }
}
