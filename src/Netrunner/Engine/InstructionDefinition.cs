/*
 * Holds one step of an ability as delegates and flags filled in by the Ability builder methods,
 * and checks whether its target generators can be satisfied. A single generator is judged against
 * its Min directly. Several generators are searched depth first, each one receiving the cards
 * already picked by the earlier ones, so an earlier pick only counts if the later generators can
 * still be satisfied.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Engine
{
    public class InstructionDefinition
    {
        public List<ResolutionTimeChoice> Choices = new();

        public Func<AbilityInvocationData, RulesEffect[]> EffectsFunc;

        public System.Func<AbilityInvocationData, AvailableAction[]> ResolutionTimeActionsFunc;
        public PlayerSide ResolutionTimeActionsPlayer;
        public string ResolutionTimeActionsPrompt;

        /// <summary>
        /// Null means the instruction has no targeting, which every check below treats as having
        /// valid targets; Ability.Targets with one delegate wraps it to ignore the previous-picks
        /// list.
        /// </summary>
        public System.Func<AbilityInvocationData, List<CardInstance>, TargetDefinition>[] TargetGenerators = null;

        public List<Func<AbilityInvocationData, bool>> ConditionFuncs = new();
        public Action<AbilityInvocationData> OnBeginFunc = null;
        public Action<AbilityInvocationData, AvailableAction> OnRtaFunc = null;
        /// <summary>
        /// Set by Ability.Goto and Ability.Label; the goto delegate returns the Label of another
        /// instruction.
        /// </summary>
        public Func<AbilityInvocationData, string> NextInstructionFunc = null;
        public string Label = "";
        public bool ShouldSupressCheckpoint = false;

        /// <summary>
        /// When false, the NCIGS scan in Ability.MeetsHalfAssedNCIGSConditions stops at this
        /// instruction without checking its targets.
        /// </summary>
        public bool AllowTargetPrediction = true;

        public bool CanAffectNCIGS = true;

        public OptionSelectionNode OptionSelection;
        public ModeSelectionNode ModeSelection;
        public ForeachLoopNode ForeachLoop;
        public ForLoopNode ForLoop;
        public NestedCostNode NestedCost;

        public bool HasValidTargets(AbilityInvocationData data)
        {
            if (TargetGenerators == null)
                return true;

            if (TargetGenerators.Length == 1)
            {
                var targets = TargetGenerators[0].Invoke(data, null);
                // Example: Min 3 with two valid targets passes if duplicates are allowed, and
                // otherwise only if a partial list is allowed.
                if (targets.ValidTargets.Count < targets.Min)
                {
                    if (!targets.AllowDuplicates || !targets.ValidTargets.Any())
                    {
                        return targets.AllowPartialList;
                    }
                }

                return true;
            }

            return HasValidTargets_Recursive(0, data, new List<CardInstance>());
        }

        /// Returns true if there are any targets for this instruction
        public bool HasPartialTargets(AbilityInvocationData data)
        {
            if (TargetGenerators == null)
                return true;

            if (TargetGenerators.Length == 1)
            {
                var targets = TargetGenerators[0].Invoke(data, null);
                // Unlike HasValidTargets, one available target is enough here whatever Min is.
                return targets.Min == 0 || targets.ValidTargets.Any();
            }

            return HasValidTargets_Recursive(0, data, new List<CardInstance>());
        }

        /// <summary>
        /// Each level tries one card from generator i on top of prev. A generator with Min 0 counts
        /// as satisfied once none of its picks lead to success, without calling the later
        /// generators.
        /// </summary>
        private bool HasValidTargets_Recursive(int i, AbilityInvocationData data, List<CardInstance> prev)
        {
            if (i == TargetGenerators.Length)
                return true;

            var targets = TargetGenerators[i].Invoke(data, prev);
            foreach (var t in targets.ValidTargets)
            {
                var newprev = new List<CardInstance>(prev);
                newprev.Add(t);
                if (HasValidTargets_Recursive(i + 1, data, newprev))
                {
                    return true;
                }
            }

            if (targets.Min == 0)
            {
                return true;
            }

            return false;
        }

        /// A valid target must not overselect any future selections
        public List<CardInstance> GetSafeTargets(int index, AbilityInvocationData data, List<CardInstance> prev)
        {
            if (prev == null)
            {
                prev = new List<CardInstance>();
            }

            var targetDef = TargetGenerators[index].Invoke(data, prev);

            // The last generator has nothing after it to overselect, so its list is returned
            // unfiltered.
            if (index == TargetGenerators.Length - 1)
            {
                return targetDef.ValidTargets;
            }

            var range = new List<CardInstance>();
            foreach (var t in targetDef.ValidTargets)
            {
                var newprev = new List<CardInstance>(prev);
                newprev.Add(t);
                if (HasValidTargets_Recursive(index + 1, data, newprev))
                {
                    range.Add(t);
                }
            }

            return range;
        }
    }
}
