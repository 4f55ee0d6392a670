/*
 * Defines a run event that can be played only while the Runner is untagged. It runs Archives, and
 * on a successful Archives run it replaces the breach with taking 1 tag. Two triggers react to
 * tags whose effect source is this card. One offers installs of heap resources at 2 credits less.
 * The other, under Threat 3, offers installs of heap programs at normal cost. Each list also
 * includes a pass.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class PrivilegedAccess : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => !data.GameState.IsRunnerTagged());
            CardDefinitionUtilities.Instruction_RunArchives(AddPlayAbility());
            // The breach replacement is registered only when the successful run's server is
            // Archives.
            AddTriggeredAbility(new []{EventTrigger.OnSuccessfulRun})
                .TriggerCondition(dtData => dtData.GameState.CurrentServer is Archives)
                .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
            
            // When you take a tag from this card:
            // Install 1 resource from the heap (paying 2 Cr less).
            AddTriggeredAbility(new []{EventTrigger.OnTagsGained})
                .TriggerCondition(data => data.TriggerParameters.EffectSource?.Source == data.SourceCard)
                .Instruction()
                .ResolutionTimeActions(InstallResourceRTA);

            // Threat 3: When you take a tag from this card:
            // Install 1 program from the heap.
            CardDefinitionUtilities.Threat(AddTriggeredAbility(new []{EventTrigger.OnTagsGained}), 3)
                .TriggerCondition(data => data.TriggerParameters.EffectSource?.Source == data.SourceCard)
                .Instruction()
                .ResolutionTimeActions(InstallProgramRTA);

            // Builds one install action per heap resource, each with CreditCostModifier -2; for
            // example, a 5-credit resource is offered at 3. A pass is appended so the Runner can
            // decline, and an empty heap leaves only the pass.
            AvailableAction[] InstallResourceRTA(AbilityInvocationData data) =>
                data.GameState.Heap
                    .Where(ci => ci.Info.Type == CardType.Resource)
                    .Select(ci => new AvailableAction()
                    {
                        Type = PlayerActionType.InstallRunner
                        , Card1 = ci
                        , CreditCostModifier = -2
                    })
                    .Append(AvailableActionHelpers.AvailableAction_PassPriority())
                    .ToArray();
            
            // Same shape as the resource list, but it filters for programs and has no cost
            // modifier.
            AvailableAction[] InstallProgramRTA(AbilityInvocationData data) =>
                data.GameState.Heap
                    .Where(ci => ci.Info.Type == CardType.Program)
                    .Select(ci => new AvailableAction()
                    {
                        Type = PlayerActionType.InstallRunner
                        , Card1 = ci
                    })
                    .Append(AvailableActionHelpers.AvailableAction_PassPriority())
                    .ToArray();
        }
        
        /// <summary>
        /// The tag-gained triggers above compare a tag's effect source with this card, which is how
        /// they tell this tag apart from tags gained elsewhere.
        /// </summary>
        private Ability BreachReplacementGenerator() =>
            CreateBreachReplacementTrigger()
                .Instruction()
                .Effects(data => new TagsEffect(1));
    }
}
