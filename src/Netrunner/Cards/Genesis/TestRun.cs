/*
 * Lets the runner install a program from the stack or heap without paying costs, or pass. The
 * choice is stored in the invocation data, and a Goto skips the delayed trigger when the runner
 * passes. Otherwise a turn-scoped, fire-once trigger reads the stored card back through its
 * creation data at runner turn end and moves it to the stack if it is still in the rig.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class TestRun : CardRules
    {
        public override void OnInstantiate()
        {
            // The delayed trigger matches the rig by InstanceID, so a program that has left the
            // rig before the turn ends is not moved.
            AddPlayAbility().Instruction().ResolutionTimeActions(TestRunRTA)
                .OnRta((data, aa) =>
                {
                    // Passing priority means no program was picked; this flag drives the Goto to
                    // "done".
                    data.Store("fail_to_find", aa.Type == PlayerActionType.PassPriority);
                    // The pass action sets no Card1, but this value is read only on the
                    // program_installed path.
                    data.Store("installed_program", aa.Card1);
                })
                .Goto(data => data.Retrieve<bool>("fail_to_find") ? "done" : "program_installed")
                
                .Instruction().Label("program_installed")
                .RegisterDelayedTrigger(RulesScope.Turn,
                    () => CreateDelayedTrigger(EventTrigger.OnRunnerTurnEnd, TriggerPersistence.FireOnce)
                    .TriggerCondition(data => 
                        data.GameState.Rig.Any(ci => ci.InstanceID == data.SourceAbility.DelayedTriggerCreationData.Retrieve<CardInstance>("installed_program").InstanceID))
                    .Instruction()
                    .Effects(data => new MoveCardsEffect(data.SourceAbility.DelayedTriggerCreationData.Retrieve<CardInstance>("installed_program"), CardInstanceZoneType.Stack, true))
                );

            // Stack programs are listed before heap programs, and the pass is appended last so the
            // runner can always decline.
            AvailableAction[] TestRunRTA(AbilityInvocationData data)
            {
                List<CardInstance> options = new List<CardInstance>();
                options.AddRange(data.GameState.Stack.FindAll(ci => ci.IsProgram));
                options.AddRange(data.GameState.Heap.FindAll(ci => ci.IsProgram));

                return options.Select(ci => new AvailableAction
                    {
                        Type = PlayerActionType.InstallRunner, Card1 = ci, IgnoreAllCosts = true
                    })
                    .Append(new AvailableAction() { Type = PlayerActionType.PassPriority })
                    .ToArray();
            }
        }
    }
}
