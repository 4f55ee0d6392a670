/*
 * Provides extension helpers that build card abilities by chaining conditions, choices, targets,
 * costs and effects onto an Ability, returning the result of the chain so helpers compose
 * fluently. Subroutine breaking goes through one path: GetFinalMaxSubBreaksFromSet merges a state
 * effect's cap on a set of the encountered ice's subroutines with the timing engine's broken
 * flags, and both the breakability check and the runner's break prompt read that result. Trigger
 * and usage conditions scan the game state's TurnHistory, counting only records stamped after the
 * latest IceEncounteredRecord or RunStartRecord. The nested-cost helpers all funnel into
 * Instruction_NestedCost_Internal, optionally branching on whether the cost was paid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Cards;
using Netrunner.Protocol;

namespace Netrunner.Engine
{
    /// <summary>
    /// Stateless: every helper works only on its arguments and the AbilityInvocationData handed to
    /// the lambdas it registers, so nothing is shared between abilities built here.
    /// </summary>
    public static class CardDefinitionUtilities
    {
        /// <summary>
        /// Returns null when no state effect limits breaking on the encountered ice. Otherwise it
        /// rebases the published cap onto the current break state: subroutines in the set that are
        /// already broken are subtracted from MaxToBreak and dropped from SubsInSet. Example: a set
        /// of three subroutines capped at 2, with one of them already broken, yields MaxToBreak 1
        /// and the two unbroken subroutines.
        /// </summary>
        public static MaxSubBreaksFromSet
            GetFinalMaxSubBreaksFromSet(CGameState gameState, TimingEngine timingEngine)
        {
            MaxSubBreaksFromSet maxSubBreaksFromSet = null;
            // Broken flags are indexed by position in the ice's final subroutine list, so they
            // line up with subs below.
            var brokenSubsByIndex = timingEngine.GetBrokenSubroutines();
            List<StateEffect> stateEffects = gameState.GetStateEffects();
            List<Ability> subs = gameState.EncounteredIce.GetFinalSubroutines();
            foreach (var effect in stateEffects)
            {
                var maxBreaksSubSets = effect.GetMaxSubBreaksFromSet(gameState.EncounteredIce);
                if (maxBreaksSubSets != null)
                {
                    // At most one effect may publish a cap; a second one trips this assertion
                    // rather than being merged.
                    Asserts.True(maxSubBreaksFromSet == null,
                        "Didn't plan for multiple effects to publish a set with max broken subs");
                    // Single() requires the effect to return exactly one set for this ice.
                    var maxBreaksSubSet = maxBreaksSubSets.Single();

                    int alreadyBroken = 0;
                    var remainingSubs = new List<Ability>(subs.Count);
                    foreach (var sub in maxBreaksSubSet.SubsInSet)
                    {
                        // Maps the set member to its position in the final subroutine list so its
                        // broken flag can be read.
                        int index = subs.IndexOf(sub);
                        if (brokenSubsByIndex[index])
                        {
                            alreadyBroken++;
                        }
                        else
                        {
                            remainingSubs.Add(sub);
                        }
                    }

                    maxSubBreaksFromSet = new MaxSubBreaksFromSet()
                    {
                        MaxToBreak = maxBreaksSubSet.MaxToBreak - alreadyBroken,
                        SubsInSet = remainingSubs
                    };
                }
            }

            return maxSubBreaksFromSet;
        }

        /// <summary>
        /// True if at least one unbroken subroutine on the encountered ice may still be broken by
        /// the source card. It starts from the unbroken subroutines, removes the capped set's
        /// members when the cap is used up, then removes any subroutine a state effect forbids this
        /// card to break.
        /// </summary>
        public static bool EncounteredIceHasBreakableSubroutinesForThisAbility(AbilityInvocationData data)
        {
            var maxBreaksFromSet = GetFinalMaxSubBreaksFromSet(data.GameState, data.TimingEngine);
            var subs = data.GameState.EncounteredIce.GetFinalSubroutines();
            var brokenSubsByIndex = data.TimingEngine.GetBrokenSubroutines();
            var unbrokenSubs = subs.Where((s, i) => !brokenSubsByIndex[i]).ToList();
            var breakableSubs = new List<Ability>(unbrokenSubs);

            // Matches only a non-null cap whose remaining allowance is exactly zero; a positive
            // allowance leaves the set's members breakable.
            if (maxBreaksFromSet is { MaxToBreak: 0 })
            {
                breakableSubs.RemoveAll(sub => maxBreaksFromSet.SubsInSet.Contains(sub));
            }

            List<StateEffect> stateEffects = data.GameState.GetStateEffects();
            // Walks backwards so RemoveAt does not shift the indices still to be visited.
            for (int i = breakableSubs.Count - 1; i >= 0; i--)
            {
                if (stateEffects.Any(effect =>
                    effect.ProhibitSubroutineBreak(data.GameState.EncounteredIce, data.SourceCard, breakableSubs[i])))
                {
                    breakableSubs.RemoveAt(i);
                }
            }

            return breakableSubs.Any();
        }

        /// <summary>
        /// Builds a request for the Corporation to pick exactly one subroutine across the selected
        /// cards. Cards and OptionsPerCard are parallel lists, and each card offers every
        /// subroutine index whether broken or not. Example: two ice with 2 and 3 subroutines give
        /// OptionsPerCard [[0,1],[0,1,2]].
        /// </summary>
        public static Func<AbilityInvocationData, SelectSubroutinesRequest> ChooseSubroutineFromCards(
            Func<AbilityInvocationData, List<CardInstance>> cardSelector)
        {
            return (data) =>
            {
                List<CardInstance> cards = cardSelector(data);
                var chosenCardIds = cards.Select(ice => ice.InstanceID).ToList();
                var indexChoices = cards.Select(ice => new List<int>(Enumerable.Range(0, ice.GetFinalSubroutines().Count))).ToList();
                return new SelectSubroutinesRequest()
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    Minimum = 1,
                    Maximum = 1,
                    Cards = chosenCardIds,
                    OptionsPerCard = indexChoices
                };
            };
        }

        /// <summary>
        /// Builds the runner's prompt to pick between 1 and numToBreak unbroken subroutines on the
        /// encountered ice. With no ice encountered it returns the request with empty Cards and
        /// OptionsPerCard. A cap from GetFinalMaxSubBreaksFromSet is passed on as an allowance plus
        /// the subroutine indices it covers.
        /// </summary>
        public static Func<AbilityInvocationData, SelectSubroutinesRequest> GenerateUnbrokenSubroutineChoice(
            int numToBreak)
        {
            return (data) =>
            {
                SelectSubroutinesRequest req = new SelectSubroutinesRequest()
                {
                    Minimum = 1,
                    Maximum = numToBreak,
                    Cards = new List<int>(),
                    OptionsPerCard = new List<List<int>>(),
                };
                req.DecidingPlayer = PlayerSide.Runner;
                CGameState gameState = data.GameState;
                TimingEngine timingEngine = data.TimingEngine;
                if (gameState.EncounteredIce == null)
                {
                    return req;
                }

                // Exactly one card and one option list are added, which is what the later Single()
                // calls depend on.
                req.Cards.Add(gameState.EncounteredIce.InstanceID);
                req.OptionsPerCard.Add(new List<int>());
                var brokenSubsByIndex = timingEngine.GetBrokenSubroutines();
                List<Ability> subs = gameState.EncounteredIce.GetFinalSubroutines();
                var maxBreaksFromSet = GetFinalMaxSubBreaksFromSet(gameState, timingEngine);
                if (maxBreaksFromSet != null)
                {
                    req.MaxBreaksFromSet = maxBreaksFromSet.MaxToBreak;
                    // Converts the capped subroutines into positions in the final subroutine list,
                    // matching the indices used in the options.
                    req.MaxBreakSet = maxBreaksFromSet.SubsInSet.Select(s => subs.IndexOf(s)).ToList();
                }

                List<string> subAfterEffects = gameState.EncounteredIce.GetFinalSubroutineTextList();
                // Iterates over the subroutine text list and reads broken flags at the same
                // positions, so both lists are expected to have the same length.
                for (int i = 0; i < subAfterEffects.Count; i++)
                {
                    if (!brokenSubsByIndex[i])
                    {
                        req.OptionsPerCard.Single().Add(i);
                    }
                }

                // Corner case to prevent showing a giant empty choice window.
                if (numToBreak == 0)
                {
                    // A numToBreak of 0 means no fixed limit: the maximum becomes the number of
                    // unbroken options. Example: three subroutines with index 1 broken offer [0,2]
                    // and Maximum 2.
                    req.Maximum = req.OptionsPerCard.Single().Count;
                }

                return req;
            };
        }

        /// <summary>
        /// Adds two conditions: an ice is being encountered, and the source card's final strength
        /// is at least the ice's final strength. The strength condition is flagged as Interface,
        /// and the null check is chained ahead of it.
        /// </summary>
        public static Ability Interface(this Ability ability)
        {
            var cond = new CustomAbilityCondition()
            {
                ConditionFunc = (data) =>
                    data.SourceCard.GetFinalStrength() >= data.GameState.EncounteredIce.GetFinalStrength(),
                Description = "Interface",
                Flags = AbilityConditionFlags.Interface
            };

            return ability.AbilityCondition(data => data.GameState.EncounteredIce != null).AbilityCondition(cond);
        }

        /// <summary>
        /// Usable only while encountering ice that still has a subroutine this card may break.
        /// </summary>
        public static Ability IcebreakingConditions(this Ability ability)
        {
            return ability.AbilityCondition(data => data.GameState.EncounteredIce != null)
                .AbilityCondition(EncounteredIceHasBreakableSubroutinesForThisAbility);
        }

        /// <summary>
        /// Same as the plain overload, but the ice must also share at least one subtype with the
        /// given list.
        /// </summary>
        public static Ability IcebreakingConditions(this Ability ability, params Subtype[] subtypes)
        {
            return ability.AbilityCondition(data => data.GameState.EncounteredIce != null)
                .AbilityCondition(data =>
                    data.GameState.EncounteredIce.GetFinalSubtypes().Intersect(subtypes).Any())
                .AbilityCondition(EncounteredIceHasBreakableSubroutinesForThisAbility);
        }

        /// <summary>
        /// Places the checks on the instruction instead of the ability: an ice encountered, the
        /// given subtype on it, a breakable subroutine, and source strength at least the ice's
        /// strength.
        /// </summary>
        public static Ability InstructionConditions_HeapBreakers(this Ability ability, Subtype subtype)
        {
            return ability.InstructionCondition(data => data.GameState.EncounteredIce != null)
                .InstructionCondition(data => data.GameState.EncounteredIce.GetFinalSubtypes().Contains(subtype))
                .InstructionCondition(EncounteredIceHasBreakableSubroutinesForThisAbility)
                .InstructionCondition(data =>
                    data.SourceCard.GetFinalStrength() >= data.GameState.EncounteredIce.GetFinalStrength());
        }

        /// <summary>
        /// Adds a "Subroutine" choice built by GenerateUnbrokenSubroutineChoice, then turns each
        /// chosen index into its own BreakSubroutineEffect. A numToBreak of 0 lets the runner pick
        /// any number of unbroken subroutines.
        /// </summary>
        public static Ability IcebreakingInstruction(this Ability ability, int numToBreak = 1)
        {
            return ability.Instruction()
                .Choice("Subroutine", GenerateUnbrokenSubroutineChoice(numToBreak))
                .Effects((data) =>
                {
                    var decision = data.GetTypedDecision<SelectSubroutinesResponse>("Subroutine");
                    return decision.ChosenIndices.Select((index) => new BreakSubroutineEffect(index))
                        .ToArray<RulesEffect>();
                });
        }

        public static Ability TriggerCondition_ThisCard(this Ability ability)
        {
            // Fires only when the trigger's subject card is the card that owns this ability.
            return ability.TriggerCondition(data => data.SourceCard == data.TriggerParameters.SubjectCard);
        }

        public static Ability TriggerCondition_BrokeSubThisEncounter(this Ability ability)
        {
            // True if this card broke any subroutine after the most recent ice encounter. It needs
            // an IceEncounteredRecord in the turn history, since Last() throws on an empty
            // sequence.
            return ability.TriggerCondition(data => data.GameState.TurnHistory
                .Where<SubroutineBrokenRecord>(sbr => sbr.Timestamp > data.GameState.TurnHistory.OfType<IceEncounteredRecord>().Last().Timestamp)
                .Any((sbr) => sbr.Effect.Source == data.SourceCard));
        }
        
        /// <summary>
        /// Combines DidThisIcebreakerFullyBreakThisIce with a check that the turn history has no
        /// AllSubroutinesBrokenRecord whose effects all came from this card. That makes the trigger
        /// fire only for the first full break by this card.
        /// </summary>
        public static Ability TriggerCondition_FirstTimeCardFullyBrokeIceThisTurn(this Ability ability)
        {
            return ability.TriggerCondition((data) =>
            {
                bool thisIcebreakerFullyBrokeThisIce = DidThisIcebreakerFullyBreakThisIce(data);
                bool noEarlierFullBreakByThisCardThisTurn = data.GameState.TurnHistory.None<AllSubroutinesBrokenRecord>(
                    asbr => asbr.Effects.All(e => e.Source == data.SourceCard));
                return noEarlierFullBreakByThisCardThisTurn && thisIcebreakerFullyBrokeThisIce;
            });
        }

        public static Ability TriggerCondition_CardFullyBrokeIce(this Ability ability)
        {
            return ability.TriggerCondition(
                (data) => { return DidThisIcebreakerFullyBreakThisIce(data); });
        }

        /// <summary>
        /// A full break counts for this card only if all three checks pass: every subroutine is
        /// broken, the triggering effect came from this card, and no other card broke a subroutine
        /// since the latest encounter.
        /// </summary>
        private static bool DidThisIcebreakerFullyBreakThisIce(AbilityInvocationData data)
        {
            if (!data.GameState.AllSubroutinesBroken())
            {
                return false;
            }

            // The triggering effect must come from this card, not from another breaker that
            // completed the break.
            if (data.SourceCard != data.TriggerParameters.EffectSource.Source)
            {
                return false;
            }
            
            // if a different card broke them then this one will be false.
            return data.GameState.TurnHistory.None<SubroutineBrokenRecord>(sbr =>
                sbr.Timestamp > data.GameState.TurnHistory.OfType<IceEncounteredRecord>().Last().Timestamp
                && !(sbr.Effect.Source == data.SourceCard));
        }
        
        /// <summary>
        /// Follows the run back to the ability that started it. If the run, its ability source or
        /// that source's data is missing, null is compared to the source card, which fails for any
        /// non-null card.
        /// </summary>
        public static Ability TriggerCondition_RunIsFromThisCard(this Ability ability)
        {
            return ability.TriggerCondition((data) =>
            {
                var run = data.TriggerParameters.SubjectRun;
                var abilitySource = run?.AbilitySource;
                var abilityData = abilitySource?.Data;
                return abilityData?.SourceCard == data.SourceCard;
            });
        }

        public static Ability TriggerCondition_FirstEncounterThisRun(this Ability ability)
        {
            // True when no ice has been encountered since the latest run start; the timestamp
            // comparison is strict. It needs a RunStartRecord in the history for Last() to
            // succeed.
            return ability.TriggerCondition(data =>
                data.GameState.TurnHistory.None<IceEncounteredRecord>(ier =>
                    ier.Timestamp > data.GameState.TurnHistory.OfType<RunStartRecord>().Last().Timestamp));
        }

        public static Ability TriggerCondition_RunOnThisServer(this Ability ability)
        {
            // Compares the run's current target with the server that holds the source card, so it
            // follows retargeting rather than the initial server.
            return ability.TriggerCondition(data =>
                data.TriggerParameters.SubjectRun.CurrentTarget == data.SourceCard.Server);
        }

        public static Ability OncePerTurn(this Ability ability)
        {
            // Usable only if the turn history has no AbilityUsedRecord for this exact ability
            // object.
            return ability.AbilityCondition(data =>
                !data.GameState.TurnHistory.Any<AbilityUsedRecord>(aur => aur.AbilityUsed == data.SourceAbility));
        }

        public static Ability OncePerRun(this Ability ability)
        {
            // Like OncePerTurn, but counts only uses recorded after the latest run start, so each
            // new run resets the limit.
            return ability.AbilityCondition(data =>
                !data.GameState.TurnHistory.Any<AbilityUsedRecord>(aur => aur.AbilityUsed == data.SourceAbility
                                                       && aur.Timestamp > data.GameState.TurnHistory.OfType<RunStartRecord>().Last().Timestamp));
        }

        public static Ability OncePerEncounter(this Ability ability)
        {
            // Counts only uses after the latest ice encounter, so every new encounter allows one
            // more use.
            return ability.AbilityCondition(data =>
                !data.GameState.TurnHistory.Any<AbilityUsedRecord>(aur => aur.AbilityUsed == data.SourceAbility
                                                       && aur.Timestamp > data.GameState.TurnHistory.OfType<IceEncounteredRecord>().Last().Timestamp));
        }

        public static Ability OnlyDuringRun(this Ability ability)
        {
            // Any run state other than None counts as during a run.
            return ability.AbilityCondition(data => data.GameState.RunState != RunState.None);
        }

        public static Ability OnlyDuringRunOn(this Ability ability, Server server)
        {
            // Compares the game state's current server with the given server by reference.
            return ability.AbilityCondition(data => data.GameState.CurrentServer == server);
        }

        public static Ability OnlyDuringRunOnThisServer(this Ability ability)
        {
            // Reads the source card's server when the condition is checked, so moving the card
            // changes which runs qualify.
            return ability.AbilityCondition(data => data.GameState.CurrentServer == data.SourceCard.Server);
        }

        /*** Convenience functions ***/

        public static Ability Targets_CorpPicksOneOf(this Ability ability, Func<AbilityInvocationData, IEnumerable<CardInstance>> optionGenerator)
        {
            // Corporation must pick exactly one of the generated cards.
            return Targets_PlayerChoosesMinToMaxFromList(ability, PlayerSide.Corporation, 1, 1, optionGenerator);
        }
        
        public static Ability Targets_CorpPicksUpToOneOf(this Ability ability, Func<AbilityInvocationData, IEnumerable<CardInstance>> optionGenerator)
        {
            // A minimum of 0 lets the Corporation pick nothing.
            return Targets_PlayerChoosesMinToMaxFromList(ability, PlayerSide.Corporation, 0, 1, optionGenerator);
        }

        public static Ability Targets_RunnerPicksOneOf(this Ability ability, Func<AbilityInvocationData, IEnumerable<CardInstance>> optionGenerator)
        {
            // Runner must pick exactly one of the generated cards.
            return Targets_PlayerChoosesMinToMaxFromList(ability, PlayerSide.Runner, 1, 1, optionGenerator);
        }
        
        public static Ability Targets_RunnerPicksUpToOneOf(this Ability ability, Func<AbilityInvocationData, IEnumerable<CardInstance>> optionGenerator)
        {
            // A minimum of 0 lets the Runner pick nothing.
            return Targets_PlayerChoosesMinToMaxFromList(ability, PlayerSide.Runner, 0, 1, optionGenerator);
        }


        /// <summary>
        /// Calls the option generator each time targets are requested and copies its result into a
        /// list, so the valid targets reflect the state at that moment.
        /// </summary>
        public static Ability Targets_PlayerChoosesMinToMaxFromList(this Ability ability, PlayerSide side, int min, int max, Func<AbilityInvocationData, IEnumerable<CardInstance>> optionGenerator)
        {
            return ability.Targets((data) => new TargetDefinition()
            {
                ChoosingPlayer = side,
                Min = min,
                Max = max,
                ValidTargets = optionGenerator(data).ToList()
            });
        }

        public static Ability
            Choice_SimpleStrings(this Ability ability, params string[] options)
        {
            // The ability's controller picks exactly one option, and all options are enabled.
            // Controller is read when the request is built.
            return ability.Choice((data) => new SelectSimpleOptionRequest()
            {
                DecidingPlayer = ability.Controller,
                Minimum = 1,
                Maximum = 1,
                Options = options.ToList(),
                EnabledOptions = Enumerable.Repeat(true, options.Length).ToList()
            });
        }

        /// <summary>
        /// Adds an instruction carrying the nested cost, then a branch and a second instruction
        /// with the effects. With negate false the effects happen only if the cost was paid; with
        /// negate true they happen only if it was not, which suits "unless the player pays" cards.
        /// </summary>
        private static Ability Instructions_NestedCost_Effects_Internal(this Ability ability,
            PlayerSide payingPlayer, Func<AbilityInvocationData, Costs> costsFunc, Func<AbilityInvocationData, RulesEffect[]> effectsFunc, bool negate)
        {
            if (negate)
            {
                return Instruction_NestedCost_Internal(ability, payingPlayer, costsFunc).IfNotPaid().Instruction()
                    .Effects(effectsFunc);
            }
            else
            {
                return Instruction_NestedCost_Internal(ability, payingPlayer, costsFunc).IfPaid().Instruction()
                    .Effects(effectsFunc);
            }
        }

        private static Ability Instruction_NestedCost_Internal(this Ability ability, PlayerSide payingPlayer, Func<AbilityInvocationData, Costs> costsFunc)
        {
            // Wraps the single Costs value as the only cost option, with Use as the spending type.
            // The cost function runs each time the nested cost is built.
            return ability.Instruction().NestedCost((data) =>
            {
                NestedCost cost = new NestedCost();
                cost.CostOptions = new[] { costsFunc.Invoke(data) };
                cost.Side = payingPlayer;
                cost.SpendingType = SpendingType.Use;
                return cost;
            });
        }

        private static Ability Instruction_NestedCost_Internal(this Ability ability, PlayerSide payingPlayer, Func<AbilityInvocationData, Costs[]> costsFunc)
        {
            // Passes the whole array through as the cost options; otherwise the same as the
            // single-cost overload.
            return ability.Instruction().NestedCost((data) => new NestedCost()
            {
                CostOptions = costsFunc.Invoke(data),
                Side = payingPlayer,
                SpendingType = SpendingType.Use
            });
        }

        public static Ability Instruction_NestedCost(this Ability ability,
            PlayerSide payingPlayer, Func<AbilityInvocationData, Costs> costsFunc)
        {
            return Instruction_NestedCost_Internal(ability, payingPlayer, costsFunc);
        }

        public static Ability Instruction_NestedCost(this Ability ability, Func<AbilityInvocationData, Costs> costsFunc)
        {
            // The payer defaults to the ability's controller.
            return Instruction_NestedCost(ability, ability.Controller, costsFunc);
        }

        public static Ability Instruction_NestedCreditCost(this Ability ability, PlayerSide payingPlayer, int credits)
        {
            // The credit amount is fixed when the ability is defined, not computed from game
            // state.
            return Instruction_NestedCost(ability, payingPlayer, (_) => Costs.FromCredits(credits));
        }

        public static Ability Instruction_NestedCreditCost(this Ability ability, int credits)
        {
            return Instruction_NestedCreditCost(ability, ability.Controller, credits);
        }

        public static Ability Instruction_NestedEffectCost(this Ability ability, PlayerSide payingPlayer,
            Costs.EffectCost effectCost)
        {
            // Wraps one effect cost in a Costs with no other parts.
            return Instruction_NestedCost(ability, payingPlayer, (_) => new Costs()
            {
                EffectCosts = new List<Costs.EffectCost>() { effectCost }
            });
        }

        public static Ability Instruction_NestedEffectCost(this Ability ability, Costs.EffectCost effectCost)
        {
            return Instruction_NestedEffectCost(ability, ability.Controller, effectCost);
        }

        public static Ability Instructions_NestedCost_Effects(this Ability ability,
            Func<AbilityInvocationData, Costs> costsFunc, Func<AbilityInvocationData, RulesEffect[]> effectsFunc)
        {
            // Effects apply only if the controller pays the cost.
            return Instructions_NestedCost_Effects_Internal(ability, ability.Controller, costsFunc, effectsFunc, false);
        }
        
        public static Ability Instructions_NestedCost_Effect(this Ability ability,
            Func<AbilityInvocationData, Costs> costsFunc, Func<AbilityInvocationData, RulesEffect> effectFunc)
        {
            // Wraps a single effect into the one-element array the effects overload expects.
            return Instructions_NestedCost_Effects(ability, costsFunc, (data) => new[] { effectFunc(data) });
        }

        public static Ability Instructions_NestedNegateCost_Effects(this Ability ability,
            Func<AbilityInvocationData, Costs> costsFunc, Func<AbilityInvocationData, RulesEffect[]> effectsFunc)
        {
            // Effects apply only if the controller does not pay the cost.
            return Instructions_NestedCost_Effects_Internal(ability, ability.Controller, costsFunc,
                effectsFunc, true);
        }

        public static Ability Instructions_NestedNegateCost_Effects(this Ability ability,
            PlayerSide playerSide, Func<AbilityInvocationData, Costs> costsFunc, Func<AbilityInvocationData, RulesEffect[]> effectsFunc)
        {
            // Same as the controller overload, but the given side is the one asked to pay.
            return Instructions_NestedCost_Effects_Internal(ability, playerSide, costsFunc,
                effectsFunc, true);
        }

        public static Ability Instructions_NestedNegateCost_Effect(this Ability ability,
            Func<AbilityInvocationData, Costs> costsFunc, Func<AbilityInvocationData, RulesEffect> effectFunc)
        {
            // Single-effect form; the effect applies only when the controller declines or fails to
            // pay.
            return Instructions_NestedNegateCost_Effects(ability, costsFunc, (data) => new[] { effectFunc(data) });
        }

        public static Ability Instructions_NestedNegateCost_Effect(this Ability ability,
            PlayerSide playerSide, Func<AbilityInvocationData, Costs> costsFunc, Func<AbilityInvocationData, RulesEffect> effectFunc)
        {
            // Single-effect form with an explicit payer.
            return Instructions_NestedNegateCost_Effects(ability, playerSide, costsFunc, (data) => new[] { effectFunc(data) });
        }

        public static Ability Instructions_NestedNegateCreditCost_Effect(this Ability ability, PlayerSide playerSide,
            int credits, Func<AbilityInvocationData, RulesEffect> effectFunc)
        {
            // The effect applies unless playerSide pays the fixed credits.
            return Instructions_NestedNegateCost_Effects(ability, playerSide, (_) => Costs.FromCredits(credits), (data) => new[] { effectFunc(data) });
        }

        public static Ability Instructions_NestedNegateCreditCost_Effect(this Ability ability,
            int credits, Func<AbilityInvocationData, RulesEffect> effectFunc)
        {
            // Same, with the controller as the payer.
            return Instructions_NestedNegateCost_Effects(ability, ability.Controller, (_) => Costs.FromCredits(credits), (data) => new[] { effectFunc(data) });
        }

        public static Ability Instructions_NestedCostCredits_Effects(this Ability ability, int credits, Func<AbilityInvocationData, RulesEffect[]> effectFunc)
        {
            // The controller pays a fixed number of credits for the effects to apply.
            return Instructions_NestedCost_Effects(ability, (_) => Costs.FromCredits(credits), effectFunc);
        }
        
        public static Ability Instructions_NestedCostCredits_Effect(this Ability ability, int credits, Func<AbilityInvocationData, RulesEffect> effectFunc)
        {
            // Single-effect form of the fixed credit cost.
            return Instructions_NestedCost_Effect(ability, (_) => Costs.FromCredits(credits), effectFunc);
        }

        public static Ability Instruction_RunAnyServer(this Ability ability)
        {
            // Offers one run action at resolution time whose server is left open.
            return ability.Instruction().ResolutionTimeActions((_) => new AvailableAction[]
            {
                new AvailableAction()
                {
                    Server = null, // Null is used to indicate "any server" in a run action.
                    Type = PlayerActionType.Run
                }
            });
        }
        
        public static Ability Instruction_RunServerWithCondition(this Ability ability, Func<Server, bool> serverQualifier)
        {
            // Filters the game state's servers when the ability resolves, so servers created later
            // are included. No match yields no run actions.
            return ability.Instruction_RunOneOf((data) => data.GameState.Servers.Where(serverQualifier).ToList());
        }

        public static Ability Instruction_RunRnD(this Ability ability)
        {
            return ability.Instruction_RunSpecific(data => data.GameState.RnD);
        }

        public static Ability Instruction_RunHQ(this Ability ability)
        {
            return ability.Instruction_RunSpecific(data => data.GameState.HQ);
        }

        public static Ability Instruction_RunArchives(this Ability ability)
        {
            return ability.Instruction_RunSpecific(data => data.GameState.Archives);
        }

        public static Ability Instruction_RunaRemote(this Ability ability)
        {
            // Offers a run on any current remote server, cast to the base Server type for the
            // action list.
            return ability.Instruction_RunOneOf((data) => data.GameState.RemoteServers.Cast<Server>().ToList());
        }

        public static Ability Instruction_RunHQorRnD(this Ability ability)
        {
            // Offers exactly two run actions, HQ and R&D.
            return ability.Instruction_RunOneOf((data) => new List<Server>() { data.GameState.HQ, data.GameState.RnD });
        }

        public static Ability Instruction_RunACentral(this Ability ability)
        {
            return ability.Instruction_RunOneOf((data) => new List<Server>()
                { data.GameState.HQ, data.GameState.RnD, data.GameState.Archives });
        }

        public static Ability Instruction_RunOneOf(this Ability ability, Func<AbilityInvocationData, List<Server>> serverGenerator)
        {
            // One run action per generated server. An empty list produces an empty action array.
            return ability.Instruction().ResolutionTimeActions((data) => serverGenerator(data).Select((s) => new AvailableAction()
            {
                Server = s,
                Type = PlayerActionType.Run
            }).ToArray());
        }

        public static Ability Instruction_RunSpecific(this Ability ability, Func<AbilityInvocationData, Server> serverGenerator)
        {
            return ability.Instruction().ResolutionTimeActions((data) => new[]
            {
                new AvailableAction()
                {
                    // The target server is computed when the ability resolves, not when it is
                    // defined.
                    Server = serverGenerator(data),
                    Type = PlayerActionType.Run
                }
            });
        }
        
        public static Ability Instruction_TargetAndTrashOneProgram(this Ability ability)
        {
            // Corporation targets exactly one installed program, chosen from the current installed
            // programs, and the targets are then trashed.
            return ability.Instruction().Targets(data => new TargetDefinition()
            {
                ChoosingPlayer = PlayerSide.Corporation,
                Min = 1,
                Max = 1,
                ValidTargets = data.GameState.InstalledPrograms()
            }).Effects(data => new TrashEffect(data.GetTargetList()));
        }

        public static Ability Instruction_EndTheRun(this Ability ability)
        {
            // Adds an unconditional end-the-run effect.
            return ability.Instruction().Effects(_ => new EndTheRunEffect());
        }

        public static Ability Instruction_Damage(this Ability ability, int amount, DamageType type,
            bool preventable = true)
        {
            // Preventable defaults to true; pass false for damage that cannot be prevented.
            return ability.Instruction().Effects(_ => new DamageEffect(amount, type, preventable));
        }

        public static Ability Instruction_RunnerMayJackOut(this Ability ability)
        {
            // Option 0 ("Jack out") is enabled only if the game state allows jacking out;
            // "Continue the run" is always enabled. Only choosing index 0 produces a
            // JackoutEffect, and any other choice produces no effects.
            return ability.Instruction().Choice("JackOutChoice", (data) => new SelectSimpleOptionRequest()
                {
                    DecidingPlayer = PlayerSide.Runner,
                    Minimum = 1,
                    Maximum = 1,
                    Options = new List<string>() { "Jack out", "Continue the run" },
                    EnabledOptions = new List<bool>() { data.GameState.CanJackOut(), true }
                })
                .Effects((data) =>
                    ((SelectSimpleOptionResponse)data.DecisionResponses["JackOutChoice"]).ChosenIndices[0] == 0
                        ? new RulesEffect[] { new JackoutEffect() }
                        : new RulesEffect[] { });
        }

        public static Ability Instruction_DrawCards(this Ability ability, PlayerSide side, int amount)
        {
            // Side and amount are fixed at definition time.
            return ability.Instruction().Effects(data => new DrawCardsEffect(side, amount));
        }

        public static Ability Instruction_Trace(this Ability ability, int initialTraceStrength,
            Func<AbilityInvocationData, RulesEffect> effectsFunc)
        {
            // Single-effect overload, forwarding to the array form.
            return Instruction_Trace(ability, initialTraceStrength, (data) => new[] { effectsFunc(data) });
        }

        public static Ability Instruction_Trace(this Ability ability, int initialTraceStrength,
            Func<AbilityInvocationData, RulesEffect[]> effectsFunc)
        {
            // The TraceEffect gets a factory rather than a ready ability. Each call to the factory
            // builds a fresh success ability and takes a new id from the game state at that
            // moment.
            return ability.Instruction().Effects(
                traceData => new TraceEffect(initialTraceStrength, traceData, () =>
                    CreateTraceSuccessAbility(effectsFunc, traceData.GameState.GetNextId())));
        }

        public static Ability Instruction_PlaceCountersOnThis(this Ability ability, CounterType type, int amount)
        {
            // Places amount counters of the given type on the card that owns the ability.
            return ability.Instruction().Effects(data => new MoveCounterEffect(amount, type, null, data.SourceCard));
        }

        public static Ability Instruction_SearchDeckForOneCard(this Ability ability, SearchEffect.SearchFilterFuncType filterFunc)
        {
            // Shortcut that searches for at most one matching card.
            return ability.Instruction_SearchDeck(1, filterFunc);
        }
        
        public static Ability Instruction_SearchDeck(this Ability ability, int maxCardsToFind, SearchEffect.SearchFilterFuncType filterFunc)
        {
            // Searches the controller's own deck, R&D for the Corporation and the Stack for the
            // Runner, for up to maxCardsToFind cards that pass the filter.
            return ability.Instruction().Effects(data =>
                new SearchEffect(ability.Controller, maxCardsToFind,
                    ability.Controller == PlayerSide.Corporation
                        ? CardInstanceZoneType.RnD
                        : CardInstanceZoneType.Stack, filterFunc));
        }

        public static Ability Instruction_AddSearchedCardsToHand(this Ability ability)
        {
            // Moves whatever the earlier search found into the controller's hand (HQ or Grip).
            // With nothing found it returns no effects.
            return ability.Instruction().Effects(data =>
            {
                if (data.SearchedCards.Any())
                {
                    CardInstanceZoneType zoneType = ability.Controller == PlayerSide.Corporation
                        ? CardInstanceZoneType.HQ
                        : CardInstanceZoneType.Grip;
                    return new[] { new MoveCardsEffect(data.SearchedCards, zoneType) };
                }
                else
                {
                    return new RulesEffect[] { };
                }
            });
        }

        public static Ability Instruction_RevealAndAddSearchedCardToHand(this Ability ability)
        {
            // Reveals and then moves the one searched card. Single() requires exactly one found
            // card whenever any were found, so pair it with a one-card search.
            return ability.Instruction().Effects(data =>
            {
                if (data.SearchedCards.Any())
                {
                    CardInstanceZoneType zoneType = ability.Controller == PlayerSide.Corporation
                        ? CardInstanceZoneType.HQ
                        : CardInstanceZoneType.Grip;
                    return new RulesEffect[]
                    {
                        new RevealEffect(ability.Controller, data.SearchedCards.Single()),
                        new MoveCardsEffect(data.SearchedCards.Single(), zoneType)
                    };
                }
                else
                {
                    return new RulesEffect[] { };
                }
            });
        }
        
        public static Ability Instruction_OptionalEffect(this Ability ability, PlayerSide choiceSide, string choiceName, string prompt, Func<AbilityInvocationData, RulesEffect> effectFunc, Func<AbilityInvocationData, bool> validityFunc = null)
        {
            // Wraps a single effect for Instruction_OptionalEffects.
            return ability.Instruction_OptionalEffects(choiceSide, choiceName, prompt, data => new[] { effectFunc(data) }, validityFunc);
        }
        
        public static Ability Instruction_OptionalEffects(this Ability ability, PlayerSide choiceSide, string choiceName, string prompt, Func<AbilityInvocationData, RulesEffect[]> effectFunc, Func<AbilityInvocationData, bool> validityFunc = null)
        {
            // Offers the prompt and "Decline". The prompt is enabled according to validityFunc, or
            // always when it is null, and only picking index 0 yields effectFunc's effects. The
            // decision is looked up by choiceName, so the name must not clash with another choice
            // on the same ability.
            return ability.Instruction().Choice(choiceName,
                    data =>
                        new SelectSimpleOptionRequest()
                        {
                            DecidingPlayer = choiceSide,
                            Minimum = 1,
                            Maximum = 1,
                            Options = new List<string>() { prompt, "Decline" },
                            EnabledOptions = new List<bool>() { validityFunc?.Invoke(data) ?? true, true }
                        })
                .Effects(data =>
                    data.GetTypedDecision<SelectSimpleOptionResponse>(choiceName).ChosenIndices[0] == 0
                        ? effectFunc(data)
                        : new RulesEffect[] { });
        }

        public static Ability Instruction_Sabotage(this Ability ability, int amount)
        {
            // Registers the hand choice and the trash effect on the same instruction, so
            // Effect_Sabotage can read the "trash_from_hand" decision.
            return Choice_Sabotage(ability.Instruction(), amount).Effects(data => Effect_Sabotage(data, amount));
        }

        public static Ability Choice_Sabotage(this Ability ability, int amount)
        {
            // Corporation picks cards from HQ to trash. The maximum is min(amount, hand size). The
            // minimum is whatever R&D cannot cover, clamped to [0, hand size]. Example: amount 3,
            // R&D of 1, hand of 5 gives min 2 and max 3.
            return ability.Choice("trash_from_hand", data =>
            {
                List<CardInstance> hand = data.GameState.HQ.Hand;
                int numToChoose = Math.Min(amount, hand.Count);
                int minChoose = Utilities.Clamp(amount - data.GameState.RnD.Deck.Count, 0, hand.Count);
                return new ChooseCardsRequest()
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    OptionIds = hand.Select(card => card.InstanceID).ToList(),
                    MinToChoose = minChoose,
                    MaxToChoose = numToChoose
                };
            });
        }

        /// <summary>
        /// Trashes the chosen HQ cards plus enough cards from the front of the R&amp;D deck list to
        /// make up amount, limited to the deck's size. Example: amount 3 with one card chosen and
        /// five in R&amp;D trashes that card and the first two deck cards.
        /// </summary>
        public static RulesEffect Effect_Sabotage(AbilityInvocationData data, int amount)
        {
            var chosenCards = data.GetChosenCards("trash_from_hand");
            Asserts.True(chosenCards.Count <= amount);
            int remainingAmount = amount - chosenCards.Count;
            var rndDeck = data.GameState.RnD.Deck;
            if (remainingAmount > rndDeck.Count)
            {
                remainingAmount = rndDeck.Count;
            }

            return new TrashEffect(chosenCards.Concat(rndDeck.Take(remainingAmount)).ToList());
        }
        
        

        public static Ability Instruction_ChargeUp(this Ability ability)
        {
            // Runner picks exactly one rig card that already has a power counter and gets one more
            // power counter on it.
            return ability.Instruction().Targets_RunnerPicksOneOf(data =>  data.GameState.Rig.Where((c) => c.PowerCounters > 0)).Effects(data =>
                new MoveCounterEffect(1, CounterType.Power, null, data.GetTarget()));
        }

        public static Ability RTA_RunnerMayInstallOneOf(this Ability ability, Func<AbilityInvocationData, IEnumerable<CardInstance>> optionGenerator)
        {
            // Runner may install one of the generated cards or pass.
            return ability.ResolutionTimeActions(
                data =>
                    GenerateRunnerInstallRtas(data, optionGenerator, true));
        }

        public static Ability RTA_RunnerMustInstallOneOf(this Ability ability, Func<AbilityInvocationData, IEnumerable<CardInstance>> optionGenerator)
        {
            // Runner must install one of the generated cards; there is no pass option. An empty
            // generator yields no actions.
            return ability.ResolutionTimeActions(
                data =>
                    GenerateRunnerInstallRtas(data, optionGenerator, false));
        }

        /// <summary>
        /// Builds one InstallRunner action per generated card. When optional, a PassPriority action
        /// is appended so the runner can decline.
        /// </summary>
        private static AvailableAction[] GenerateRunnerInstallRtas(AbilityInvocationData data, Func<AbilityInvocationData, IEnumerable<CardInstance>> optionGenerator, bool optional)
        {
            IEnumerable<AvailableAction> actions = optionGenerator(data).Select(
                ci => new AvailableAction()
                {
                    Type = PlayerActionType.InstallRunner,
                    Card1 = ci
                });
            if (optional)
            {
                actions = actions.Append(new AvailableAction()
                {
                    Type = PlayerActionType.PassPriority,
                });
            }
            return actions.ToArray();
        }

        public static Ability Threat(this Ability ability, int level)
        {
            // The ability is active only while the game state's threat level is at least level.
            return ability.OnlyActiveIf((ci) => ci.GameState.GetThreatLevel() >= level);
        }
        
        public static StaticAbility Threat(this StaticAbility ability, int level)
        {
            // StaticAbility overload with the same threat-level rule.
            return ability.OnlyActiveIf((ci) => ci.GameState.GetThreatLevel() >= level);
        }

        /// <summary>
        /// Builds the triggered ability a TraceEffect uses on success. It fires on OnTraceResult
        /// only when the Corporation's trace strength is strictly greater than the Runner's, so a
        /// tie does not fire.
        /// </summary>
        internal static Ability CreateTraceSuccessAbility(Func<AbilityInvocationData, RulesEffect[]> effectsFuncInner, int abilityId)
        {
            var ret = new Ability()
            {
                AbilityType = AbilityType.Triggered,
                Triggers = new[] { EventTrigger.OnTraceResult },
                AbilityId = abilityId
            };

            // The chain's return value is discarded and ret is returned, so the condition and
            // effects must be recorded on ret itself.
            ret.TriggerCondition(
                    (traceData) => traceData.TriggerParameters.CorpTraceStrength >
                                   traceData.TriggerParameters.RunnerTraceStrength)
                .Instruction().Effects(effectsFuncInner);

            return ret;
        }
    }
}
