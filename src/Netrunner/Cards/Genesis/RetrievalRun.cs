/*
 * Runs Archives, and after a successful run it replaces the breach with a step where the runner
 * may install a program from the heap without paying any costs, or pass.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class RetrievalRun : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility()
                .Instruction_RunArchives();
            
            // The trigger listens to every successful run, so the Archives check keeps the
            // replacement from applying to runs on other servers.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition(dtData => dtData.GameState.CurrentServer is Archives)
                .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }
        
        private Ability BreachReplacementGenerator()
        {
            // Offers one cost-free install action per program in the heap, then appends a pass.
            // With no programs in the heap, passing is the only option.
            AvailableAction[] RetrievalRunRTA(AbilityInvocationData data)
            {
                return data.GameState.Heap.Where(ci => ci.IsProgram)
                    .Select(ci => new AvailableAction
                    {
                        Type = PlayerActionType.InstallRunner, Card1 = ci, IgnoreAllCosts = true
                    })
                    .Append(new AvailableAction() { Type = PlayerActionType.PassPriority })
                    .ToArray();
            }
            
            // The replacement is not marked Optional, so the pass action is how the runner
            // declines.
            return CreateBreachReplacementTrigger().Instruction().ResolutionTimeActions(RetrievalRunRTA);
        }
    }
}
