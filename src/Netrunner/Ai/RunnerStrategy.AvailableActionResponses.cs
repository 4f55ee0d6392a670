/*
 * Chooses the Runner's response to an available-actions request by working through a fixed cascade
 * of checks. Forced, queued, sole, ability-driven, already-planned and trigger choices return a
 * single response straight away. Otherwise the method collects candidate responses in priority
 * order: access handling, click abilities, rare opportunities, tag removal, run planning, MU,
 * draw, credits, installs, other abilities and basic click actions. It returns that list, or falls
 * back to passing priority, a general simulated decision, or a random option. Along the way it
 * updates shared state on mCardStrategyHints: the run plan, the kept-cards cache, the per-server
 * path cache and server best actions. It also updates ActionQueue and mLogicContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    public partial class RunnerStrategy : IStrategy
    {
        /// <summary>
        /// nonWastefulOptions drives almost every decision, while legalOptions is used only for
        /// logging, the queue match, the ability server choice and the planned-run match.
        /// excludedDuplicateIds only affects log labels. bestMidRunResponse may be null. Every
        /// early exit returns a one-element list; only the candidate-collection path can return
        /// several responses, with the most preferred first.
        /// </summary>
        private List<AvailableActionsResponse> GetAvailableActionsResponseInternal(AvailableActionsRequest aareq,
            List<AvailableActionModel> nonWastefulOptions, RulesStateMachine rulesStateMachine, AvailableActionsResponse bestMidRunResponse, HashSet<int> excludedDuplicateIds)
        {
            // Wish actions are dropped here, so they are never logged or matched.
            // nonWastefulOptions is not filtered the same way and is used as given.
            var legalOptions = aareq.Actions.Where(aa => aa.Type != PlayerActionType.Wish).ToList();
            Log($"{mGameState.TurnState} (AvailableActionsRequest) choosing from:");
            foreach (var option in legalOptions)
            {
                var extra = "";
                // An option missing from nonWastefulOptions is labelled duplicate if its card id
                // is in excludedDuplicateIds and wasteful otherwise. The label only changes the
                // log text.
                if (!nonWastefulOptions.Contains(option))
                {
                    extra = excludedDuplicateIds.Contains(option.Card1Id) ? " *duplicate*" : " *wasteful*";
                }

                Log($" - {option.GetAvailableActionString(mGameState)}{extra}");
            }

            // This shortcut runs before the queue check, so when pass priority is the only legal
            // move, a pending queued action stays in ActionQueue untouched.
            if (legalOptions.Count == 1 && legalOptions[0].Type == PlayerActionType.PassPriority)
            {
                Log("Autochoosing Pass Priority");
                return new List<AvailableActionsResponse>() { new AvailableActionsResponse() { ChosenAction = legalOptions[0] } };
            }
        
            // Taken from the non-wasteful options, not the legal ones. Every later type test, and
            // every First() lookup guarded by it, relies on this set matching nonWastefulOptions.
            var distinctPlayerActions = nonWastefulOptions.Select(action => action.Type).Distinct().ToList();

            // This must be a queued action
            if (ActionQueue.Count > 0)
            {
                mLogicContext = "Checking for queued action";
                // Only the head of the queue is considered. It is removed only when some legal
                // option equals it, and it may match an option that was judged wasteful. If
                // nothing matches, the queue is left as it is and the decision continues below.
                var nextQueuedAction = ActionQueue[0];
                foreach (var option in legalOptions)
                {
                    if (AvailableActionModel.AreEqual(nextQueuedAction, option))
                    {
                        ActionQueue.RemoveAt(0);
                        var queuedResponse = new AvailableActionsResponse { ChosenAction = option };
                        return new List<AvailableActionsResponse> { queuedResponse };
                    }
                }
            }

            // A single surviving option is taken even when other, wasteful legal options exist.
            if (nonWastefulOptions.Count == 1)
            {
                Log("Autochoosing the only non-wasteful option");
                return new List<AvailableActionsResponse>() {new AvailableActionsResponse() {ChosenAction = nonWastefulOptions[0]}};
            }
            
            // The only way to resolve is with an ability
            if (rulesStateMachine is ExecutionContext context)
            {
                // When resolving an ability with invocation data, a card hint can pick which
                // server a pending Run should target. Run options whose server id does not resolve
                // to a server are skipped before the hint sees the list.
                var abilityInvocationData = context.AbilityActivation?.Data;
                if (abilityInvocationData != null)
                {
                    var legalRunServers = legalOptions
                        .Where(aam => aam.Type == PlayerActionType.Run)
                        .Select(aam => mGameState.GetServerByID(aam.ServerId))
                        .Where(s => s != null).ToList();
                    if (legalRunServers.Count > 0)
                    {
                        var chosenServer = mCardStrategyHints.GetBestCardAbilityServer(mGameState, abilityInvocationData, legalRunServers);
                        if (chosenServer != null)
                        {
                            // Takes the first legal Run option for the hinted server. If none
                            // exists, or the hint returns null, the method carries on to the later
                            // checks.
                            var chosenRunAction = legalOptions.FirstOrDefault(aam => aam.Type == PlayerActionType.Run && aam.ServerId == chosenServer.InstanceID);
                            if (chosenRunAction != null)
                            {
                                Log($"Choosing server based on card hint for {abilityInvocationData.SourceCard} resolving");
                                return new List<AvailableActionsResponse>()
                                    {new AvailableActionsResponse() {ChosenAction = chosenRunAction}};
                            }
                        }
                    }
                }
            }

            // Applies when every non-wasteful type is Run, which also holds when there are no
            // non-wasteful options at all, and a server was planned earlier. It returns the first
            // legal option whose ServerId matches the planned server.
            if (!distinctPlayerActions.Any(at => at != PlayerActionType.Run) 
                && mCardStrategyHints.RunPlanning.Server != null)
            {
                mLogicContext = "Checking for server already decided to run";
                
                foreach (var runAction in legalOptions)
                {
                    if (runAction.ServerId == mCardStrategyHints.RunPlanning.Server.InstanceID)
                    {
                        return new List<AvailableActionsResponse>
                            {new AvailableActionsResponse {ChosenAction = runAction}};
                    }
                }
            }

            // A grip card stays in the keep calculation if it has no legal action at all or at
            // least one non-wasteful action. Cards whose only legal actions are wasteful are left
            // out.
            mLogicContext = "Cards in hand worth keeping";
            
            // Identify cards in hand worth keeping
            // Filtering so only cards from legalOptions or cards that have no playerActions are included
            var gripCardsShowing = mGameState.GetGripForRevealOrTrash()
                .Where(c => !legalOptions.Any(action => action.Card1Id == c.InstanceID) || nonWastefulOptions.Any(action => action.Card1Id == c.InstanceID))
                .ToList();

            // The sorted result is cached on the hints object and reused below for run flags,
            // breaker candidates, priority credit economy, click-for-credit and grip priorities.
            mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping = GetSortedCardsWorthKeeping(gripCardsShowing);

            // These ids limit which non-activate options can count as priority credit economy.
            var cardIdsInHandWorthKeeping = mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping.Select(cihwk => cihwk.InstanceID).ToList();
            Log(mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping.Count + " [" + string.Join(", ", mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping) + "]");

            
            // Check for if it's a trigger (only one activatable card) and we don't have a card strategy for it
            mLogicContext = "Checking trigger or pass priority (card hint)";
            // Triggers with pass priority as the only alternative first go to a card-specific
            // hint. If it returns null, the general simulation check further down handles the same
            // situation.
            if (distinctPlayerActions.Count == 2
                && distinctPlayerActions.Contains(PlayerActionType.SelectTrigger) 
                && distinctPlayerActions.Contains(PlayerActionType.PassPriority))
            {
                var cardResponse = mCardStrategyHints.GetBestTriggerAction(mGameState, nonWastefulOptions);
                if (cardResponse != null)
                {
                    Log("Deciding based on card strategy hint");
                    return new List<AvailableActionsResponse>
                    {
                        new AvailableActionsResponse {ChosenAction = cardResponse}
                    };                
                }
            
            }
            
            // The only way to resolve is with an ability
            mLogicContext = "Checking for resolving ability";
            // Unlike the earlier ability check, this block runs for any ExecutionContext, even
            // when the ability data is null and aid stays null.
            AbilityInvocationData aid = null;
            if (rulesStateMachine is ExecutionContext ec)
            {
                aid = ec.AbilityActivation?.Data;
                var abilityHintData = new AvailableActionsForAbilityHintData(mGameState, CardStrategyHints.GenerateAvailableActionTuplesForState(mGameState, nonWastefulOptions), aid);
                AvailableActionModel chosenAction = null;
                var bestActions = mCardStrategyHints.GetBestAvailableActionModelsOrNull(abilityHintData, For.ResolvingAbilityAction);
                if (bestActions != null)
                {
                    // OrderBy is stable, so the hint's own order is kept except that an action
                    // equal to the mid-run response's chosen action moves to the front. If the
                    // hint returns an empty set, FirstOrDefault gives null and the method falls
                    // through.
                    chosenAction = bestActions.OrderBy(aam => aam == bestMidRunResponse?.ChosenAction ? 0 : 1)
                        .FirstOrDefault();
                }

                if (chosenAction != null)
                {
                    return new List<AvailableActionsResponse>()
                        {new AvailableActionsResponse() {ChosenAction = chosenAction}};
                }
            }
            
            // The mid-run response is used as is unless its chosen action is an Activate that
            // fails the basic wasteful-activate check. In that case the normal candidate search
            // continues.
            if (bestMidRunResponse != null &&
                (!(bestMidRunResponse is AvailableActionsResponse abrr)
                 || abrr.ChosenAction.Type != PlayerActionType.Activate
                 || mCardStrategyHints.IsBasicWastefulActivateCheckPassed(mGameState, abrr.ChosenAction)))
            {
                // When we don't have a top-priority thing to do but we do have a thing to do in response to our run (i.e. M:I),
                // then do it
                return new List<AvailableActionsResponse> {bestMidRunResponse};
            }
        
            // The card hint already declined this trigger/pass situation. Pass priority is the
            // default when simulation returns nothing, and First() cannot throw because the type
            // test guarantees a PassPriority option exists.
            if (distinctPlayerActions.Count == 2
                && distinctPlayerActions.Contains(PlayerActionType.SelectTrigger) 
                && distinctPlayerActions.Contains(PlayerActionType.PassPriority))
            {
                mLogicContext = "Choosing trigger or pass priority (general)";
                var bestTriggerResponse = mCardStrategyHints.GetBestGeneralDecisionUntilPassPriority(PlayerSide.Runner, mGameState, ProgressFunc);
                if (bestTriggerResponse != null)
                {
                    Log("Deciding based on short-future simulation");
                    return new List<AvailableActionsResponse> { bestTriggerResponse as AvailableActionsResponse };
                }

                Log("Defaulting to pass priority");
                return new List<AvailableActionsResponse>
                {
                    new AvailableActionsResponse {ChosenAction = nonWastefulOptions.First(action => action.Type == PlayerActionType.PassPriority)}
                };
            }
            
             // From here on, the order in which responses are added is the preference order; only
             // the crucial credit action is inserted ahead of the others.
             mLogicContext = "Beginning AvailableActionsRequest";
            // It's an AvailableActionsRequest and we know we can at least do something
            var possibleResponses = new List<AvailableActionsResponse>();
            // This value only selects a log message. Later checks call IsSufficientEconomy again
            // rather than reusing it.
            var haveSufficientEconomy = mCardStrategyHints.IsSufficientEconomy(mGameState, PlayerSide.Runner, true, 0);

            if (haveSufficientEconomy)
            {
                Log($"Don't need more credits right now (have {mGameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner)})");
            }
            else
            {
                Log($"Credits are a bit of a priority right now (only have {mGameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner)})");
            }

            // This needs to go before all other types or the game won't make any progress in specific situations
            mLogicContext = "Considering trash, activate ability or return accessed card";
            // Access handling comes first. Activates not meant for trashing on access are added if
            // not excluded. Then trash-on-access activates and basic trashes are added if the
            // hints approve trashing. Return accessed card is added last, and only when nothing
            // but return, activate and basic trash types are available.
            if (distinctPlayerActions.Contains(PlayerActionType.ReturnAccessedCard))
            {
                var returnAccessedCard =
                    nonWastefulOptions.First(aam => aam.Type == PlayerActionType.ReturnAccessedCard);

                foreach (var nonWasteful in nonWastefulOptions.Where(nwo => nwo.Type == PlayerActionType.Activate
                    && !mCardStrategyHints.IsCardUsefulFor(mGameState, mGameState.GetInstanceFromId(nwo.Card1Id), For.ActivateToTrashOnAccess)))
                {
                    if (!mCardStrategyHints.IsActionExcluded(mGameState, nonWastefulOptions, nonWasteful, new HashSet<For>()))
                    {
                        Log($"Choosing non-trash access ability: {nonWasteful.GetAvailableActionString(mGameState)}");
                        possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = nonWasteful });
                    }                                        
                }

                foreach (var nonWasteful in nonWastefulOptions.Where(nwo => (nwo.Type == PlayerActionType.Activate
                        && mCardStrategyHints.IsCardUsefulFor(mGameState, mGameState.GetInstanceFromId(nwo.Card1Id), For.ActivateToTrashOnAccess))
                    || nwo.Type == PlayerActionType.BasicAccessTrash))
                {
                    if (mCardStrategyHints.GetWhetherToTrashAccessedCard(mGameState, nonWasteful, nonWastefulOptions))
                    {
                        Log($"Choosing trash on access action: {nonWasteful.GetAvailableActionString(mGameState)}");
                        possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = nonWasteful });
                    }                    
                }
                
                // For example, if ClickToDraw is also non-wasteful, return accessed card is not
                // queued here.
                if (!distinctPlayerActions.Any(uat => uat != PlayerActionType.ReturnAccessedCard && uat != PlayerActionType.Activate && uat != PlayerActionType.BasicAccessTrash))
                {
                    Log($"Next preference is return accessed card");
                    possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = returnAccessedCard });
                }
            }

            mLogicContext = "Considering activate click ability";
            if (distinctPlayerActions.Contains(PlayerActionType.Activate))
            {
                foreach (var nonWastefulOption in nonWastefulOptions.Where(nwo => nwo.Type == PlayerActionType.Activate))
                {
                    // The paid ability is found by AbilityId among the card's final paid
                    // abilities. Only abilities that cost at least one click and are not excluded
                    // are added.
                    var ability = mGameState.GetInstanceFromId(nonWastefulOption.Card1Id).GetFinalPaidAbilities().FirstOrDefault(aa => aa.AbilityId == nonWastefulOption.AbilityId);
                    if (ability != null && ability.ActivationCost.Clicks > 0 && !mCardStrategyHints.IsActionExcluded(mGameState, nonWastefulOptions, nonWastefulOption, new HashSet<For>()))
                    {
                        Log($"Deciding based on card strategy hint: {nonWastefulOption.GetAvailableActionString(mGameState)}");
                        possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = nonWastefulOption });
                    }
                }
            }
            

            
            // Check for rare opportunity decision (can only use once per game, check before general things)
            mLogicContext = "Checking for rare opportunity actions";
            
            // Null card instances are removed and each card is visited once. For a card marked as
            // a rare opportunity, only its first non-wasteful option is added, even if it has
            // several.
            foreach (var nonWastefulActionCard in nonWastefulOptions.Select(nwo => mGameState.GetInstanceFromId(nwo.Card1Id)).Distinct().WhereNotNull())
            {
                if (mCardStrategyHints.IsCardUsefulFor(mGameState, nonWastefulActionCard, For.RareOpportunityAction))
                {
                    Log($"Rare opportunity action card found: {nonWastefulActionCard}");
                    possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = 
                        nonWastefulOptions.First(nwo => mGameState.GetInstanceFromId(nwo.Card1Id) == nonWastefulActionCard)});
                }
            }
            

            mLogicContext = "Checking for priority credit economy action";
            // Only activate options, or options on cards worth keeping, are offered. The result is
            // not added here. It decides whether the MU and draw block runs and is added in the
            // credits block.
            var priorityCreditEconomy = mCardStrategyHints.GetBestCreditEconomyActionOrNull(mGameState, 
                nonWastefulOptions.Where(option => option.Type == PlayerActionType.Activate || cardIdsInHandWorthKeeping.Contains(option.Card1Id))
                    .ToList());
            Log((priorityCreditEconomy == null ? "None" : priorityCreditEconomy.GetAvailableActionString(mGameState)));

            // Check for tags over tactical max
            var tagsOverMax = mCardStrategyHints.GetTagsOverMax(mGameState);
            mLogicContext = $"Checking for tag-removal ({mGameState.Tags} tags, {tagsOverMax} over tactical max) ";
            // Among play, install and activate options, the one with the strictly highest removal
            // count above zero wins, and ties keep the earlier option. For example, counts 1, 2, 2
            // pick the second. The basic shake-tag action is added after it as a further fallback.
            if (tagsOverMax > 0)
            {
                var currentBestTagRemoval = 0;
                AvailableActionModel currentBestOption = null;
                foreach (var aam in nonWastefulOptions.Where(aam => aam.Type == PlayerActionType.PlayEventOrOp || aam.Type == PlayerActionType.InstallRunner || aam.Type == PlayerActionType.Activate))
                {
                    var count = mCardStrategyHints.GetActionTagRemoval(mGameState, aam);
                    if (count > currentBestTagRemoval)
                    {
                        currentBestTagRemoval = count;
                        currentBestOption = aam;
                    }
                }

                if (currentBestOption != null)
                {
                    possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = currentBestOption });
                }
                
                if (distinctPlayerActions.Contains(PlayerActionType.ShakeTag))
                {
                    possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = 
                        nonWastefulOptions.First(action => action.Type == PlayerActionType.ShakeTag)});
                }
            }
            else
            {
                Log("No need to remove tags");
            }


            mLogicContext = "Server potentials";
            Server bestServerToRun = null;
            if (distinctPlayerActions.Contains(PlayerActionType.Run))
            {
                // Servers are ranked by Potential, highest first. The top entry is read without a
                // count check, so this block expects ServerList to hold at least one server.
                var sortedServers = mCardStrategyHints.ServerList.OrderByDescending(s => s.Value.Potential).Select(s => mGameState.GetServerByID(s.Key)).ToList();
                bestServerToRun = sortedServers[0];
                RunPath bestPath = null;

                // The top server is kept even after being rejected, so the tax-run and next-best
                // searches can compare against it and restore the run plan to it.
                var bestPotentiallyUnreachableServer = bestServerToRun;
                if (mCardStrategyHints.ServerList[bestServerToRun.InstanceID].Potential <
                    mCardStrategyHints.RunnerStrategyParameters.MinPotentialToRun)
                {
                    bestServerToRun = null;
                }

                // The run plan is reset when the top server is below the minimum potential, or set
                // to that server otherwise. The tax and next-best searches below may overwrite it.
                if (bestServerToRun == null)
                {
                    mCardStrategyHints.RunPlanning.Potential = 0;
                    mCardStrategyHints.RunPlanning.Server = null;
                    mCardStrategyHints.RunPlanning.IsRunToTax = false;
                }
                else
                {
                    mCardStrategyHints.RunPlanning.Potential = mCardStrategyHints.ServerList[bestServerToRun.InstanceID].Potential;
                    mCardStrategyHints.RunPlanning.Server = bestServerToRun;
                    mCardStrategyHints.RunPlanning.IsRunToTax = false;
                    
                    mLogicContext = $"Check whether successful run is possible for {bestServerToRun}";
                    
                    // Only the second flag varies: it is true when no grip card is worth keeping.
                    var flags = new RunCalculatorFlags(false, 
                        mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping.Count == 0,
                        false, false);
                    Log($"Calculating unassisted run path ( {flags} )");

                    Log($"Clearing any existing cached path for {bestServerToRun}");
                    // The server's entry is cleared from both the path cache and the expired list
                    // before a new prediction. The cache is later filled only from the path that
                    // is actually chosen.
                    mCardStrategyHints.RunnerPathCache.Remove(bestServerToRun.InstanceID);
                    mCardStrategyHints.ExpiredRunnerPathCaches.RemoveAll(instanceId => instanceId == bestServerToRun.InstanceID);

                    var bestUnassistedPath =
                        PredictAndCalculateRun(bestServerToRun, 
                            mCardStrategyHints.ServerList[bestServerToRun.InstanceID].Best.Action,
                            flags,
                            mCardStrategyHints.ServerList[bestServerToRun.InstanceID].RequiredFinalActionType);
                    
                    // The unassisted value is the last BFS node's value, or 0.0 when the search
                    // produced no nodes.
                    var bestUnassistedPath_value = 0.0;
                    if (bestUnassistedPath.BFSNodes.Count > 0)
                    {
                        var bfsNodes = bestUnassistedPath.BFSNodes;
                        bestUnassistedPath_value = bfsNodes[bfsNodes.Count - 1].Value;
                    }

                    var bestAssistedPath = new RunPath(mGameState);
                    var bestAssistedPath_value = 0.0;
                    
                    
                    QuantifiedAction bestAssistance = null;
                    // Assistance is searched when the server's best action is a plain Run or the
                    // unassisted path scores below RUN_PATH_VALUE_THRESHOLD.
                    if (mCardStrategyHints.ServerList[bestServerToRun.InstanceID].Best.Action.Type == PlayerActionType.Run 
                        || bestUnassistedPath_value < RUN_PATH_VALUE_THRESHOLD)
                    {
                        // Breaker and tutor candidates are considered only when more than one
                        // click remains.
                        if (mGameState.GetRemainingClicks(PlayerSide.Runner) > 1)
                        {
                            Log($"Checking if there are any breakers to install from: {string.Join(", ", nonWastefulOptions.Select(aam => aam.GetAvailableActionString(mGameState)))}");
                            var breakerLikeSubtypes = new List<Subtype>() { Subtype.Icebreaker, Subtype.Trojan };
                            AvailableActionModel bestBreaker = null;
                            var bestBreaker_value = -1;
                            QuantifiedAction bestBreaker_quant = null;
                            // Only ice the Runner is known to be aware of counts toward breaker
                            // and tutor scores.
                            var serverCardList = bestServerToRun.Ice.Where(iceCard => mCardStrategyHints.IsCardKnownToRunner(iceCard)).ToList();
                            
                            foreach (var option in nonWastefulOptions)
                            {
                                var optionValue = -1;
                                QuantifiedAction optionAction = null;
                                var optionCard = mGameState.GetInstanceFromId(option.Card1Id);
                                // An install of a kept Icebreaker or Trojan card scores the number
                                // of known ice on the server it is compatible with.
                                if (option.Type == PlayerActionType.InstallRunner && mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping.Any(ciwk => ciwk.InstanceID == option.Card1Id) && optionCard.GetFinalSubtypes().Any(subtype => breakerLikeSubtypes.Contains(subtype)))
                                {
                                    optionAction = new QuantifiedAction(option, 0, new HashSet<For>{ For.CompatibleIcebreaker });
                                    optionValue = serverCardList.Count(iceCard => mCardStrategyHints.IsCompatibleBreakerForIce(mGameState, optionCard, iceCard, PlayerSide.Runner));
                                }
                                // A kept tutor event scores the largest count of any one subtype
                                // among the known ice. For example, ice with subtypes Barrier and
                                // Barrier+Sentry gives Barrier 2 and Sentry 1, so the score is 2.
                                if (option.Type == PlayerActionType.PlayEventOrOp && mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping.Any(ciwk => ciwk.InstanceID == option.Card1Id) &&  mCardStrategyHints.IsCardUsefulFor(mGameState, optionCard, For.IcebreakerTutor))
                                {
                                    optionAction = new QuantifiedAction(option, 0, new HashSet<For>() { For.IcebreakerTutor });

                                    optionValue = 0;
                                    
                                    var iceCardsSubtypeCounts = new Dictionary<Subtype, int>();
                                    foreach (var iceCard in serverCardList)
                                    {
                                        foreach (var subtype in iceCard.GetFinalSubtypes())
                                        {
                                            if (iceCardsSubtypeCounts.ContainsKey(subtype))
                                            {
                                                iceCardsSubtypeCounts[subtype]++;
                                            }
                                            else
                                            {
                                                iceCardsSubtypeCounts[subtype] = 1;
                                            }
                                        }
                                    }

                                    foreach (var subtype in iceCardsSubtypeCounts.Keys)
                                    {
                                        if (iceCardsSubtypeCounts[subtype] > optionValue)
                                        {
                                            optionValue = iceCardsSubtypeCounts[subtype];
                                        }
                                    }
                                }

                                // Non-candidates keep -1 and never beat the starting -1. Any
                                // candidate wins, even one scoring 0, and ties keep the earlier
                                // option. A chosen candidate means the general run-assistance hint
                                // is skipped.
                                if (optionValue > bestBreaker_value)
                                {
                                    bestBreaker = option;
                                    bestBreaker_value = optionValue;
                                    bestBreaker_quant = optionAction;
                                }
                            }
                            
                            if (bestBreaker != null)
                            {
                                bestAssistance = bestBreaker_quant;
                            }

                        }

                        if (bestAssistance == null)
                        {
                            if (mGameState.HACK_GetGameSession().LogAiThinking)
                            {
                                Utilities.Log($"Checking run assistance options");
                            }
                            bestAssistance = mCardStrategyHints
                                .GetBestRunAssistance(mGameState, nonWastefulOptions, bestServerToRun);
                        }


                        // The run is predicted again with the assistance action as the opening
                        // action, after clearing the same cache entries.
                        if (bestAssistance != null)
                        {
                            Log($"Maybe {mGameState.GetInstanceFromId(bestAssistance.Action.Card1Id).Info.Title} would help?");
                            Log($"Clearing any existing cached path for {bestServerToRun}");
                            mCardStrategyHints.RunnerPathCache.Remove(bestServerToRun.InstanceID);
                            mCardStrategyHints.ExpiredRunnerPathCaches.RemoveAll(instanceId =>
                                instanceId == bestServerToRun.InstanceID);
                            bestAssistedPath = PredictAndCalculateRun(bestServerToRun, bestAssistance.Action, 
                                new RunCalculatorFlags(false, mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping.Count == 0, 
                                    false, false),
                                mCardStrategyHints.ServerList[bestServerToRun.InstanceID].RequiredFinalActionType);
                        }

                        // The value comes from the last node that is not negative infinity. It
                        // stays negative infinity if every node is, and stays 0.0 if there are no
                        // nodes.
                        if (bestAssistedPath.BFSNodes.Count > 0)
                        {
                            // Go through BFSNodes in reverse until we find one that isn't -infinity
                            bestAssistedPath_value = double.NegativeInfinity;
                            for (var i = bestAssistedPath.BFSNodes.Count - 1; bestAssistedPath_value == double.NegativeInfinity && i > -1; i--)
                            {
                                bestAssistedPath_value = bestAssistedPath.BFSNodes[i].Value;
                            }
                        }

                    }
                    
                    // The server is dropped only if both paths fall below the threshold. Otherwise
                    // the assisted path must beat the unassisted value scaled by
                    // RunPathMinimumAssistedvalue. For example, with unassisted 10 and a factor of
                    // 1.2, assisted must exceed 12.
                    if (bestUnassistedPath_value < RUN_PATH_VALUE_THRESHOLD && bestAssistedPath_value < RUN_PATH_VALUE_THRESHOLD)
                    {
                        Log($"No worthwhile path found ({bestUnassistedPath_value} unassisted, {bestAssistedPath_value} assisted)");
                        bestServerToRun = null;
                    }
                    else if (bestAssistedPath_value >
                             bestUnassistedPath_value * mCardStrategyHints.RunnerStrategyParameters
                                 .RunPathMinimumAssistedvalue)
                    {
                        Log($"Assisted path is better ({bestAssistedPath_value} > {bestUnassistedPath_value})");
                        var potential = mCardStrategyHints.ServerList[bestServerToRun.InstanceID].Potential;
                        // The server's best action becomes the assistance action and keeps the
                        // server's potential, so later code treats it as the way to start this
                        // run.
                        mCardStrategyHints.ServerList[bestServerToRun.InstanceID].Best = new QuantifiedAction(bestAssistance.Action, potential, bestAssistance.Purposes);
                        mCardStrategyHints.RunnerPathCache[bestServerToRun.InstanceID] = bestAssistedPath;
                        bestPath = bestAssistedPath;
                    }
                    else 
                    {
                        Log($"No benefit from assistance ({bestAssistedPath_value} <= {bestUnassistedPath_value})");
                        mCardStrategyHints.RunnerPathCache[bestServerToRun.InstanceID] = bestUnassistedPath;
                        bestPath = bestUnassistedPath;
                    }
                    
                    

                }

                // If the top server is out of reach and has unrezzed ice, the search looks for
                // another server whose last ice entry is unrezzed and whose potential meets the
                // minimum. A run there is adopted as a tax run when its path's last node reaches
                // the threshold.
                if (bestServerToRun == null && bestPotentiallyUnreachableServer != null)
                {
                    if (bestPotentiallyUnreachableServer.Ice.Any(card => !card.IsRezzed))
                    {
                        mLogicContext = "Checking for run to tax Corp";
                        var serverToTaxCorp = sortedServers.FirstOrDefault(server =>
                            server != bestPotentiallyUnreachableServer && server.Ice.Count > 0 &&
                            !server.Ice.Last().IsRezzed && mCardStrategyHints.ServerList[server.InstanceID].Potential >= mCardStrategyHints.RunnerStrategyParameters.MinPotentialToRun);
                        
                        if (serverToTaxCorp != null)
                        {
                            Log($"Maybe {serverToTaxCorp}? (rezzing the {serverToTaxCorp.Ice.Count(card => !card.IsRezzed)} unrezzed ice in {serverToTaxCorp} might reduce Corp ability to rez the {bestPotentiallyUnreachableServer.Ice.Count(card => !card.IsRezzed)} unrezzed ice in {bestPotentiallyUnreachableServer} or afford other things)");
                            
                            mCardStrategyHints.RunPlanning.Potential = mCardStrategyHints.ServerList[serverToTaxCorp.InstanceID].Potential;
                            mCardStrategyHints.RunPlanning.Server = serverToTaxCorp;
                            mCardStrategyHints.RunPlanning.IsRunToTax = true;

                            Log($"Clearing any existing cached path for {serverToTaxCorp}");
                            mCardStrategyHints.RunnerPathCache.Remove(serverToTaxCorp.InstanceID);
                            mCardStrategyHints.ExpiredRunnerPathCaches.RemoveAll(instanceId => instanceId == serverToTaxCorp.InstanceID);
                            var taxRunPath = 
                                PredictAndCalculateRun(serverToTaxCorp, mCardStrategyHints.ServerList[serverToTaxCorp.InstanceID].Best.Action, 
                                    new RunCalculatorFlags(false, mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping.Count == 0,
                                        false, false),
                                    mCardStrategyHints.ServerList[serverToTaxCorp.InstanceID].RequiredFinalActionType);

                            if (taxRunPath.BFSNodes.Count > 0 && taxRunPath.BFSNodes[taxRunPath.BFSNodes.Count - 1].Value >= RUN_PATH_VALUE_THRESHOLD)
                            {
                                bestServerToRun = serverToTaxCorp;
                                bestPath = taxRunPath;
                            }
                            else
                            {
                                // A failed tax run restores the run plan to the top server, even
                                // if the plan was cleared earlier for low potential.
                                mCardStrategyHints.RunPlanning.Potential = mCardStrategyHints.ServerList[bestPotentiallyUnreachableServer.InstanceID].Potential;
                                mCardStrategyHints.RunPlanning.Server = bestPotentiallyUnreachableServer;
                                mCardStrategyHints.RunPlanning.IsRunToTax = false;
                            }                                
                        }
                    }

                }

                if (bestServerToRun == null && bestPotentiallyUnreachableServer != null && sortedServers.Count > 0)
                {
                    // Check if there's another server that is worth running
                    mLogicContext = "Checking for another server to run";
                    
                    // This permanently raises the shared next-best minimum to at least
                    // MinPotentialToRun, so the change carries over to later calls.
                    if (mCardStrategyHints.RunnerStrategyParameters.MinPotentialToRunNextBest <
                        mCardStrategyHints.RunnerStrategyParameters.MinPotentialToRun)
                    {
                        mCardStrategyHints.RunnerStrategyParameters.MinPotentialToRunNextBest = mCardStrategyHints.RunnerStrategyParameters.MinPotentialToRun;                    
                    }
                    
                    // The search starts at the second-ranked server and continues while none is
                    // chosen. Each candidate needs enough economy or no ice and no root cards, and
                    // its potential must reach the next-best minimum. Because servers are sorted,
                    // the first server below that minimum ends the search.
                    for (var serverChoiceCounter = 1; bestServerToRun == null && 
                                                      serverChoiceCounter < sortedServers.Count && 
                                                      (mCardStrategyHints.IsSufficientEconomy(mGameState, PlayerSide.Runner, true, 0) 
                                                       || sortedServers[serverChoiceCounter].Ice.Count + sortedServers[serverChoiceCounter].Root.Count < 1) && 
                                                      mCardStrategyHints.ServerList[sortedServers[serverChoiceCounter].InstanceID].Potential >= mCardStrategyHints.RunnerStrategyParameters.MinPotentialToRunNextBest;
                                                      serverChoiceCounter++)
                    {
                        var nextBestPotential = mCardStrategyHints.ServerList[sortedServers[serverChoiceCounter].InstanceID].Potential;
                        var nextBestServerToRun = sortedServers[serverChoiceCounter];

                        Log($"Maybe {nextBestServerToRun}?");

                        // The run plan points at the candidate while its path is evaluated, but
                        // IsRunToTax is left as it was.
                        mCardStrategyHints.RunPlanning.Potential = nextBestPotential;
                        mCardStrategyHints.RunPlanning.Server = nextBestServerToRun;

                        Log($"Clearing any existing cached path for {nextBestServerToRun}");
                        mCardStrategyHints.RunnerPathCache.Remove(nextBestServerToRun.InstanceID);
                        mCardStrategyHints.ExpiredRunnerPathCaches.RemoveAll(instanceId => instanceId == nextBestServerToRun.InstanceID);
                        var nextBestPath = 
                            PredictAndCalculateRun(nextBestServerToRun, 
                                mCardStrategyHints.ServerList[nextBestServerToRun.InstanceID].Best.Action, 
                                new RunCalculatorFlags(false, mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping.Count == 0,
                                    false, false),
                                mCardStrategyHints.ServerList[nextBestServerToRun.InstanceID].RequiredFinalActionType);
                        
                        // If Potential is worth it (where adjustment values reduce it to indicate unwelcome changes e.g. damage taken and positively indicate welcome changes e.g. run-assisting credits spent)
                        if (nextBestPotential 
                            + nextBestPath.RunnerCreditChange * mCardStrategyHints.RunnerStrategyParameters.NextBestPotentialPerRunnerCredit 
                            + nextBestPath.RunnerClickChange * mCardStrategyHints.RunnerStrategyParameters.NextBestPotentialPerRunnerClick 
                            - nextBestPath.Damage * mCardStrategyHints.RunnerStrategyParameters.NextBestPotentialPerDamage
                           >= mCardStrategyHints.RunnerStrategyParameters.MinPotentialAfterModification && 
                            nextBestPath.BFSNodes.Count > 0 &&
                            nextBestPath.BFSNodes[nextBestPath.BFSNodes.Count - 1].Value >= RUN_PATH_VALUE_THRESHOLD)
                        {
                            bestServerToRun = nextBestServerToRun;
                            bestPath = nextBestPath;
                        }
                        else
                        {
                            // A rejected candidate hands the run plan back to the top server
                            // before the next index is tried.
                            mCardStrategyHints.RunPlanning.Potential = mCardStrategyHints.ServerList[bestPotentiallyUnreachableServer.InstanceID].Potential;
                            mCardStrategyHints.RunPlanning.Server = bestPotentiallyUnreachableServer;
                        }
                    }
                    
                    
                }
                
                mLogicContext = "Finalising run checks";
                if (bestServerToRun != null)
                {
                    Log($"Best server to run is {bestServerToRun} with {mCardStrategyHints.ServerList[bestServerToRun.InstanceID].Potential:F2} potential, using {mCardStrategyHints.ServerList[bestServerToRun.InstanceID].Best.Action.GetAvailableActionString(mGameState)} for {string.Join(", ", mCardStrategyHints.ServerList[bestServerToRun.InstanceID].Best.Purposes)}");

                    // Shortfalls never go negative. For example, a path needing 3 grip cards with
                    // 1 in grip needs 2 more.
                    var startingGripRequired =
                        Math.Max(0, bestPath.RequiredStartingGripCount - mGameState.GripCountForRevealOrTrash);
                    var trashBudgetRequired = Math.Max(0,
                        bestPath.RequiredStartingTrashBudget - CardStrategyHints.GetRunTrashBudget(mGameState));

                    if (startingGripRequired > 0 || trashBudgetRequired > 0)
                    {
                        Log("But need to meet starting requirements first.");
                        // Remaining clicks are reduced by one per missing grip card and per
                        // missing trash-budget credit. The search then targets the current credits
                        // plus the budget shortfall and the current grip plus the grip shortfall.
                        var remainingClicks = mGameState.GetRemainingClicks(PlayerSide.Runner) -
                                              (startingGripRequired + trashBudgetRequired);

                        var targetedActionResponse = mCardStrategyHints
                            .GetBestDecisionToMeetTargetWithoutRunOrNull(PlayerSide.Runner,
                                mGameState, ProgressFunc, mGameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner) + trashBudgetRequired,
                                mGameState.GripCountForRevealOrTrash + startingGripRequired, remainingClicks, Log);
                        if (targetedActionResponse != null)
                        {
                            possibleResponses.Add(targetedActionResponse);
                        }
                    }
                    else
                    {
                        // With no shortfall, the server's best action is added directly. This is
                        // the action the credits block compares against the run's cached path.
                        possibleResponses.Add(
                            new AvailableActionsResponse() {ChosenAction = mCardStrategyHints.ServerList[bestServerToRun.InstanceID].Best.Action});
                    }
                }
            
            }

            var maxOverDraw = mCardStrategyHints.GetMaxOverDraw(mGameState, PlayerSide.Runner);
            var currentOverDraw = CardStrategyHints.GetCurrentOverDraw(mGameState, PlayerSide.Runner);
            
            
            // The MU and draw checks run only when no priority credit economy action was found.
            if (priorityCreditEconomy == null)
            {               
                mLogicContext = "Considering MU priority";
                // MU matters only if some grip program is not already installed by title, would
                // exceed memory if installed, and is affordable. The install offering the most MU,
                // strictly more than zero, is then added.
                if (mGameState.GetGripForPlayOrInstall().Any(c => c.Info.Type == CardType.Program 
                                              && mGameState.InstalledPrograms().None(ip => ip.Info.Title == c.Info.Title) // Don't max a card if we already have one
                                              && mCardStrategyHints.WillMemoryBeExceededByInstall(mGameState, c)
                                              && mGameState.CanPayCosts(c, mGameState.GetInstallRunnerCardCost(c), SpendingType.Install, PlayerSide.Runner))) // Only play if not wasteful
                {
                    Log($"Need more MU");
                    AvailableActionModel playerActionMax = null;
                    var currentMU = 0;
                    foreach (var aam in nonWastefulOptions)
                    {
                        if (aam.Type == PlayerActionType.InstallRunner)
                        {
                            var ci = mGameState.GetInstanceFromId(aam.Card1Id);
                            if (ci != null)
                            {
                                var mu = mCardStrategyHints.GetMemoryUnitsCardCouldProvideIfInstalled(mGameState, ci);
                                if (mu > currentMU)
                                {
                                    currentMU = mu;
                                    playerActionMax = aam;
                                }
                            }
                        }
                    }

                    if (playerActionMax != null)
                    {
                        Log($"Looks like {playerActionMax.GetAvailableActionString(mGameState)} would be best");
                        possibleResponses.Add(
                            new AvailableActionsResponse() { ChosenAction = playerActionMax});
                    }
                    else
                    {
                        Log($"But no MU providers can be installed");
                    }

                }

                // Check card economy, if we're above min cards or below target cards already in hiand
                mLogicContext = "Considering card economy";
                // Below the overdraw limit, a draw economy action is added if it beats basic draw,
                // whose value is 1.0 plus each active card's modifier. An install wins a tie.
                // Basic click-to-draw is added after it when available.
                if (currentOverDraw < maxOverDraw)
                {
                    Log($"Need to draw up");
                    var cardEconomy = mCardStrategyHints.GetBestDrawEconomyAction(mGameState, nonWastefulOptions);

                    if (cardEconomy != null)
                    {
                        var basicDraw_value = 1.0;
                        foreach (var card in mGameState.ActiveCardInstances)
                        {
                            basicDraw_value += mCardStrategyHints.GetModificationToBasicDraw(mGameState, card, PlayerSide.Runner);
                        }
                        Log($"Considering {cardEconomy.Action.GetAvailableActionString(mGameState)} as draw economy ({cardEconomy.Value} net) compared to basic draw ({basicDraw_value} net)");
                        if (cardEconomy.Value > basicDraw_value || (cardEconomy.Action.Type == PlayerActionType.InstallRunner && cardEconomy.Value == basicDraw_value))
                        {
                            possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = cardEconomy.Action });
                        }
                    }
                    if (distinctPlayerActions.Contains(PlayerActionType.ClickToDraw))
                    {
                        possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = 
                            nonWastefulOptions.First(action => action.Type == PlayerActionType.ClickToDraw)});
                    }
                }
                else if (currentOverDraw >= maxOverDraw)
                {
                    Log("Lots of cards in hand...");
                    // Only a hand strictly over the limit looks for the install giving the largest
                    // hand-size increase. A card filter action is considered at or over the limit.
                    if (currentOverDraw > maxOverDraw)
                    {
                        // Maybe there's a card that can increase our hand size
                        var currentUpgrade = 0;
                        AvailableActionModel bestAam = null;
                        foreach (var aam in nonWastefulOptions.Where(aam => aam.Type == PlayerActionType.InstallRunner))
                        {
                            var c = mCardStrategyHints.GetMaxHandSizeIncrease(mGameState, mGameState.GetInstanceFromId(aam.Card1Id));
                            if (c > currentUpgrade)
                            {
                                currentUpgrade = c;
                                bestAam = aam;
                            }
                        }

                        if (bestAam != null)
                        {
                            Log($"Looks like {bestAam.GetAvailableActionString(mGameState)} could increase hand max");
                            possibleResponses.Add(new AvailableActionsResponse { ChosenAction = bestAam });
                        }
                    }

                    // Check if there's a card that improves our draw
                    var p = mCardStrategyHints.GetBestCardFilterAction(mGameState, nonWastefulOptions);
                    if (p != null)
                    {
                        Log($"Looks like {p.Action.GetAvailableActionString(mGameState)} could filter");
                        possibleResponses.Add(new AvailableActionsResponse { ChosenAction = p.Action });
                    }
                }
            }
            // Now, more priorities since priority wasn't used before - economy first, increase credits next, otherwise draw
            if (!mCardStrategyHints.IsSufficientEconomy(mGameState, PlayerSide.Runner, true, 0))
            {
                Log("More credits could be nice");
                if (priorityCreditEconomy != null)
                {
                    // With no candidates yet, the priority economy action simply goes last.
                    // Otherwise its costs are checked together with the first candidate's costs.
                    var doesHaveTime = true;
                    if (possibleResponses.Count > 0)
                    {
                        var creditsAvailable = mGameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner);
                        var clicksAvailable = mGameState.GetRemainingClicks(PlayerSide.Runner);
                        var priorityCreditCosts = CardStrategyHints.GetActionCosts(mGameState, priorityCreditEconomy);
                        var potentialAssistedCardAction = possibleResponses[0].ChosenAction;
                        if (bestServerToRun != null && mCardStrategyHints.ServerList.ContainsKey(bestServerToRun.InstanceID) &&
                            potentialAssistedCardAction == mCardStrategyHints.ServerList[bestServerToRun.InstanceID].Best.Action)
                        {
                            // When the first candidate is the planned run's best action, the run's
                            // costs are the negated credit and click changes of the cached path.
                            // For example, 5 credits, a -3 credit change and a 2-credit economy
                            // action gives 5 >= 5, so it fits.
                            var path = mCardStrategyHints.RunnerPathCache[bestServerToRun.InstanceID];
                            var runCreditCosts = -path.RunnerCreditChange;
                            var runClickCosts = -path.RunnerClickChange;
                            doesHaveTime = creditsAvailable >= runCreditCosts + priorityCreditCosts.Credits
                                           && clicksAvailable >= runClickCosts + priorityCreditCosts.Clicks;
                            Log($"Credit cost: {runCreditCosts} run + {priorityCreditCosts.Credits} econ ({creditsAvailable} available); Click cost: {runClickCosts} run + {priorityCreditCosts.Clicks} econ ({clicksAvailable} available)");

                        }
                        else
                        {
                            var firstCreditCosts = CardStrategyHints.GetActionCosts(mGameState, potentialAssistedCardAction);
                            doesHaveTime = CardStrategyHints.CanProbablyPayForBoth(mGameState, potentialAssistedCardAction, priorityCreditEconomy, PlayerSide.Runner);
                            Log($"Credit cost: {firstCreditCosts.Credits} first + {priorityCreditCosts.Credits} econ ({creditsAvailable} available); Click cost: {firstCreditCosts.Clicks} first + {priorityCreditCosts.Clicks} econ ({clicksAvailable} available)");
                        }
                    }
                    if (doesHaveTime)
                    {
                        Log("But can probably wait");
                        possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = priorityCreditEconomy });
                    }
                    else
                    {
                        Log("More than nice, crucial");
                        // As insurance with max value
                        possibleResponses.Insert(0, new AvailableActionsResponse() { ChosenAction = priorityCreditEconomy });    
                    }
                    
                }

                // The general credit economy action is chosen from all non-wasteful options, so it
                // may repeat the priority one already added.
                var creditEconomy = mCardStrategyHints.GetBestCreditEconomyActionOrNull(mGameState, nonWastefulOptions);

                if (creditEconomy != null)
                {
                    possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = creditEconomy });
                }
            
                // If on econ, click for credit after everything else is performed
                if (distinctPlayerActions.Contains(PlayerActionType.ClickForCredit))
                {
                    // Click-for-credit is added once for each kept card with a positive credit
                    // economy value, so it can appear several times or not at all.
                    foreach (var mcihwk in mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping)
                    {
                        if (mCardStrategyHints.GetCreditEconomyValue(mGameState, mcihwk) > 0)
                        {
                            possibleResponses.Add(new AvailableActionsResponse { ChosenAction = nonWastefulOptions.First(action => action.Type == PlayerActionType.ClickForCredit)});
                        }
                    }
                }
            }
            
            var cardPriorities = mCardStrategyHints.GetGripPriorities(mGameState, mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping);
            // Install and pass options ranked by grip priority. Depending on economy and hand
            // size, they are added here or at the very end.
            var nonOverDrawOptions =
                mCardStrategyHints.GetBestRunnerInstallsAndOrPassPriority(mGameState, nonWastefulOptions, cardPriorities);

            // Consider non-click actions
            mLogicContext = "Considering non-economy install priorities";
            // With enough economy or an overfull hand, installs are added now without pass
            // priority. The list is then emptied so the final loop does not add them again.
            if (mCardStrategyHints.IsSufficientEconomy(mGameState, PlayerSide.Runner, true, 0) || currentOverDraw > maxOverDraw)
            {
                if (nonOverDrawOptions.Count > 0)
                {
                    Log($"Best option (from {nonOverDrawOptions.Count} options) seems to be {nonOverDrawOptions[0].GetAvailableActionString(mGameState)}");
                    foreach (var nonOverDraw in nonOverDrawOptions)
                    {
                        if (nonOverDraw.Type != PlayerActionType.PassPriority)
                        {
                            possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = nonOverDraw });
                        }
                    }

                    nonOverDrawOptions = new List<AvailableActionModel>();
                }
                else
                {
                    Log("None");
                }
                
            }
            else
            {
                Log("Economy is important right now and hand isn't overfull");
            }

            // If not chosen, and hand isn't overfull, do other actions
            
            mLogicContext = "Considering activate ability";
            if (distinctPlayerActions.Contains(PlayerActionType.Activate))
            {
                foreach (var nonWastefulOption in nonWastefulOptions.Where(nwo => nwo.Type == PlayerActionType.Activate))
                {
                    // Icebreaker and excluded abilities are skipped. Abilities already added by
                    // the click-ability pass can be added a second time here.
                    if (mGameState.GetInstanceFromId(nonWastefulOption.Card1Id).GetFinalSubtypes().Contains(Subtype.Icebreaker) ||
                        mCardStrategyHints.IsActionExcluded(mGameState, nonWastefulOptions, nonWastefulOption, new HashSet<For>()))
                    {
                        continue;
                    }
                    Log($"Deciding based on card strategy hint: {nonWastefulOption.GetAvailableActionString(mGameState)}");
                    possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = nonWastefulOption });
                }
            }

            // As a final failsafe before just layering on everything with click, lose click for credit
            if (distinctPlayerActions.Contains(PlayerActionType.ClickForCredit))
            {
                // With enough economy, click-to-draw goes ahead of click-for-credit.
                if (mCardStrategyHints.IsSufficientEconomy(mGameState, PlayerSide.Runner, true, 0)
                    && distinctPlayerActions.Contains(PlayerActionType.ClickToDraw))
                {
                    possibleResponses.Add(new AvailableActionsResponse { ChosenAction = nonWastefulOptions.First(action => action.Type == PlayerActionType.ClickToDraw)});
                }
                possibleResponses.Add(new AvailableActionsResponse { ChosenAction = nonWastefulOptions.First(action => action.Type == PlayerActionType.ClickForCredit)});
            }
            
            // First, determine if there's anything not needed for econ we want to install or maxout        
            foreach (var nonOverDraw in nonOverDrawOptions)
            {
                possibleResponses.Add(new AvailableActionsResponse() { ChosenAction = nonOverDraw });
            }
            
            mLogicContext = "End of AvailableActionsRequest";
            // When any candidate was collected, the whole ordered list is returned, duplicates
            // included.
            if (possibleResponses.Count > 0)
            {
                return possibleResponses;
            }

            var passPriority = nonWastefulOptions.FirstOrDefault(action => action.Type == PlayerActionType.PassPriority);
            if (passPriority != null)
            {
                Log("Passing priority");
                return new List<AvailableActionsResponse> {new AvailableActionsResponse {ChosenAction = passPriority}};
            }

            // The pattern test ignores a null result or a response of another type.
            if (mCardStrategyHints.GetBestGeneralDecisionUntilPassPriority(PlayerSide.Runner, mGameState, ProgressFunc) is AvailableActionsResponse generalResponse)
            {
                Log($"Using general response");
                return new List<AvailableActionsResponse>
                {
                    generalResponse
                };
            }
            
            var options = string.Join("; ", nonWastefulOptions.Select(opt => opt.GetAvailableActionString(mGameState)));
            Log($"AvailableActionsRequest unhandled, choosing at random from {options}");
            // Last resort: a random non-wasteful option is returned after logging every remaining
            // option.
            return new List<AvailableActionsResponse>() {new AvailableActionsResponse() {ChosenAction = nonWastefulOptions.RandomEntry()}};
        }
    }
}
