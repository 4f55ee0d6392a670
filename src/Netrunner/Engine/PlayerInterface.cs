/*
 * Turns one player's decision responses into calls on the game session's timing engine, game state
 * and rules interface. ExecuteResponse reads the engine's current wait state and, when one exists,
 * the active action procedure, then picks a handler. Each handler casts the response to the
 * concrete type it expects and maps card IDs back to live instances. It then updates state and
 * calls the engine method that moves the game forward. The side captured at construction decides
 * whose zones, clicks and log entries are touched, so a response must be submitted while the
 * session waits on the matching decision.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Netrunner.Protocol;

namespace Netrunner.Engine
{
    /// <summary>
    /// Holds no state beyond the side and the session, so every handler reads the current wait
    /// reason, procedure or psi/trace step from the session at the moment it is called.
    /// </summary>
    public class PlayerInterface
    {
        GameSession mGameSession;
        /// <summary>
        /// Chooses which player's hand, deck, clicks and log entries the handlers use. The draw
        /// ability and the end-of-turn discard both branch on it.
        /// </summary>
        PlayerSide mSide;
        
        // Aways to allow APIs to run the interface as the correct player
        public PlayerInterface(PlayerSide side, GameSession gs)
        {
            mSide = side;
            mGameSession = gs;
        }

        public Ability GetBasicDrawAbility()
        {
            // The test is against Runner, so any side value other than Runner gets the Corp draw
            // ability.
            if (mSide != PlayerSide.Runner)
            {
                return mGameSession.GameState.BasicAction_CorpDraw;
            }
            else
            {
                return mGameSession.GameState.BasicAction_RunnerDraw;
            }
        }
        
        /// <summary>
        /// Dispatch order matters. JackOut through Psi waits are checked before any active action
        /// procedure, so those decisions win even in the middle of an action. EffectChoice, nested
        /// cost, target and search waits are reached only when no action procedure is active. An
        /// AvailableActionsResponse is the fallback when none of the listed waits applies, and any
        /// other combination throws.
        /// </summary>
        public void ExecuteResponse(DecisionResponse response)
        {
            var waitState = mGameSession.TimingEngine.GetWaitState();
            if (waitState.Reason == WaitReason.JackOut)
            {
                HandleJackOutOrContinueResponse(response);
            }
            else if (waitState.Reason == WaitReason.Mulligan)
            {
                HandleMulliganResponse(response);
            }
            else if (waitState.Reason == WaitReason.ChooseAccess)
            {
                HandleChooseAccessResponse(response);
            }
            else if (waitState.Reason == WaitReason.AccessAction)
            {
                HandleAccessActionResponse(response);
            }
            else if (waitState.Reason == WaitReason.CostChoice)
            {
                // A cost choice can arrive either as this wait reason or as an AwaitingCostChoice
                // procedure state below. Both routes reach the same handler.
                HandleCostChoiceResponse(response);
            }
            else if (waitState.Reason == WaitReason.Discard)
            {
                HandleEotDiscardResponse(response);
            }
            else if (waitState.Reason == WaitReason.Trace)
            {
                HandleTraceResponse(response);
            }
            else if (waitState.Reason == WaitReason.Psi)
            {
                HandlePsiGameResponse(response);
            }
            else if(mGameSession.TimingEngine.GetActiveActionProcedure() != null)
            {
                var actionProcedure = mGameSession.TimingEngine.GetActiveActionProcedure();
                if (actionProcedure.ActionProcedureState == ActionProcedureState.AwaitingTrash)
                {
                    HandleInstallTrashResponse(response);
                }
                else if (actionProcedure.ActionProcedureState == ActionProcedureState.AwaitingCosts)
                {
                    HandleCostPaymentResponse(response);
                }
                else if (actionProcedure.ActionProcedureState == ActionProcedureState.AwaitingCostChoice)
                {
                    HandleCostChoiceResponse(response);
                }
                else
                {
                    // Any other procedure state has no response it can accept here.
                    Asserts.Fail($"{response.GetType()} doesn't make sense during ActionProcedure");
                }
            }
            else if (waitState.Reason == WaitReason.EffectChoice)
            {
                HandleEffectChoiceResponse(response);
            }
            else if (waitState.Reason == WaitReason.NestedCostDecision)
            {
                HandleNestedCostDecisionResponse(response);
            }
            else if (waitState.Reason == WaitReason.PayNestedCost)
            {
                // Shares the payment handler with AwaitingCosts. That handler reads the wait
                // reason again to decide which ability and card the credits are charged to.
                HandleCostPaymentResponse(response);
            }
            else if (waitState.Reason == WaitReason.PickTargets)
            {
                HandlePickTargetsResponse(response);
            }
            else if (waitState.Reason == WaitReason.Search)
            {
                HandleSearchResponse(response);
            }
            else if (response is AvailableActionsResponse)
            {
                HandleAvailableActionsResponse(response as AvailableActionsResponse);
            }
            else
            {
                throw new Exception($"ExecuteResponse: no handler for {response.GetType()}");
            }
        }
        
        /// <summary>
        /// Only the first chosen index is used; it selects one of the procedure's precomputed
        /// CostOptions, and the procedure then moves to paying it. Example: CostOptions of length 2
        /// and ChosenIndices [1] pays the second option.
        /// </summary>
        void HandleCostChoiceResponse(DecisionResponse response)
        {
            var selectResponse = response as SelectSimpleOptionResponse;
            var actionProcedure = mGameSession.TimingEngine.GetActiveActionProcedure();
            var costIndex = selectResponse.ChosenIndices[0];
            var finalCost = actionProcedure.CostOptions![costIndex];
            
            mGameSession.TimingEngine.TransitionToCostPayment(actionProcedure, finalCost);
        }
        
        /// <summary>
        /// Maps each chosen ID back to a card instance, keeping the client's order, and hands the
        /// whole list to the engine as the targets.
        /// </summary>
        void HandlePickTargetsResponse(DecisionResponse response)
        {
            var selectResponse = response as ChooseCardsResponse;
            mGameSession.TimingEngine.ChooseTargets(selectResponse!.ChosenCards.Select(id => mGameSession.GameState.GetInstanceFromId(id)).ToList());
        }
        
        /// <summary>
        /// An empty selection passes null to the engine. Otherwise exactly one ID is expected,
        /// since Single throws on two or more.
        /// </summary>
        void HandleSearchResponse(DecisionResponse response)
        {
            var selectResponse = response as ChooseCardsResponse;
            CardInstance? resultCard = null;
            if (selectResponse!.ChosenCards.Any())
            {
                resultCard = mGameSession.GameState.GetInstanceFromId(selectResponse.ChosenCards.Single());
            }
            mGameSession.TimingEngine.PickSearchedCard(resultCard);
        }
        
        /// <summary>
        /// The innermost entry of the top execution context must be a NestedCostContext. Its number
        /// of cost options splits the chosen index into paying or declining.
        /// </summary>
        void HandleNestedCostDecisionResponse(DecisionResponse response)
        {
            var selectResponse = response as SelectSimpleOptionResponse;
            
            var execContext = mGameSession.TimingEngine.GetTopExecutionContextOrNull();
            Asserts.NotNull(execContext);
            Asserts.True(execContext.ContextStack.Any());
            Asserts.NotNull(selectResponse);
            
            var nestedCostContext = execContext.ContextStack.Last() as NestedCostContext;
            Asserts.NotNull(nestedCostContext);
            
            var optionIndex = selectResponse.ChosenIndices.Single();
            
            // Indices below the option count pay that option, and any index at or beyond it
            // declines. Example: with 2 options, index 0 or 1 pays and index 2 declines.
            var paidOption = optionIndex < nestedCostContext.CalculatedNestedCost.CostOptions.Length;
            if (paidOption)
            {
                mGameSession.TimingEngine.ChooseToPayNestedCost(optionIndex);
            
                // After an option is chosen the engine may already be waiting for payment; in that
                // case payment starts at once instead of waiting for another response.
                var waitState = mGameSession.TimingEngine.GetWaitState();
                if (waitState.Reason == WaitReason.PayNestedCost)
                {
                    mGameSession.TimingEngine.PayUntilInput();
                }   
            }
            else
            {
                mGameSession.TimingEngine.DeclineNestedCost();
            }
        }
        
        /// <summary>
        /// If the innermost execution context is an option or mode selection, the first chosen
        /// index is stored on it and the method returns without calling the engine. Otherwise the
        /// response is forwarded as an answer to the engine's current decision.
        /// </summary>
        void HandleEffectChoiceResponse(DecisionResponse response)
        {
            var execContext = mGameSession.TimingEngine.GetTopExecutionContextOrNull();
            if (execContext.ContextStack.Any())
            {
                if (execContext.ContextStack.Last() is OptionSelectionContext)
                {
                    (execContext.ContextStack.Last() as OptionSelectionContext).ChoiceIndex = (response as SelectSimpleOptionResponse).ChosenIndices.First();
                    return;
                }
            }
            if (execContext.ContextStack.Any())
            {
                if (execContext.ContextStack.Last() is ModeSelectionContext)
                {
                    (execContext.ContextStack.Last() as ModeSelectionContext).ChoiceIndex = (response as SelectSimpleOptionResponse).ChosenIndices.First();
                    return;
                }
            }
            // Reaching this point with no current decision means the response has nowhere to go.
            Asserts.True(mGameSession.TimingEngine.GetCurrentDecision() != null);
            
            mGameSession.TimingEngine.SubmitDecisionResponse(response);
        }
        
        /// <summary>
        /// Each response advances PsiState one step, in this order: Corp bid, Runner bid, Corp
        /// payment, Runner payment. Payments are charged against the ability and card held in
        /// PsiSource. Example: in CorpDeclare, a NumericDecisionResponse of 2 stores CorpPsiBid 2
        /// and moves to RunnerDeclare.
        /// </summary>
        void HandlePsiGameResponse(DecisionResponse response)
        {
            // The first two declarations are simple direct ways to handle user supplied values
            // The last two involve the players choosing where to get credits from, which is handled the same as is done during card costs
            switch (mGameSession.GameState.PsiState)
            {
                case PsiState.CorpDeclare:
                {
                    var selectResponse = response as NumericDecisionResponse;
                    mGameSession.GameState.CorpPsiBid = selectResponse!.Value;
                    mGameSession.GameState.PsiState = PsiState.RunnerDeclare;
                    break;
                }
                case PsiState.RunnerDeclare:
                {
                    var selectResponse = response as NumericDecisionResponse;
                    mGameSession.GameState.RunnerPsiBid = selectResponse!.Value;
                    mGameSession.GameState.PsiState = PsiState.CorpPay;
                    break;
                }
                case PsiState.CorpPay:
                {
                    var selectResponse = response as SelectCreditSourcesResponse;
                    mGameSession.RulesInterface.PayCreditsFromSources(PlayerSide.Corporation,
                        selectResponse!.ChosenSources,
                        mGameSession.GameState.PsiSource!.AbilitySource.Ability,
                        mGameSession.GameState.PsiSource!.AbilitySource.Data.SourceCard!); 
                    mGameSession.GameState.PsiState = PsiState.RunnerPay;
                    break;
                }
                case PsiState.RunnerPay:
                {
                    var selectResponse = response as SelectCreditSourcesResponse;
                    mGameSession.RulesInterface.PayCreditsFromSources(PlayerSide.Runner,
                        selectResponse!.ChosenSources,
                        mGameSession.GameState.PsiSource!.AbilitySource.Ability,
                        mGameSession.GameState.PsiSource!.AbilitySource.Data.SourceCard!);
                    // EndPsi runs only after the Runner's payment, so both bids are recorded and
                    // both payments made by then.
                    mGameSession.RulesInterface.EndPsi();
                    break;
                }
                // Any other PsiState drops the response without error.
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Unlike psi, each side declares and then pays before the other side declares, so the
        /// Corp's boost is paid before the Runner chooses one. Each declared boost is also written
        /// to the player log. EndTrace follows the Runner's payment, and any other TraceState drops
        /// the response.
        /// </summary>
        void HandleTraceResponse(DecisionResponse response)
        {
            // The first two declarations are simple direct ways to handle user supplied values
            // The last two involve the players choosing where to get credits from, which is handled the same as is done during card costs
            switch(mGameSession.GameState.TraceState)
            {
                case TraceState.CorpDeclare:
                {
                    var selectResponse = response as NumericDecisionResponse;
                    mGameSession.GameState.TraceCorpBoost = selectResponse!.Value;
                    mGameSession.GameState.TraceState = TraceState.CorpPay;
                    mGameSession.PlayerLog.BoostTrace(PlayerSide.Corporation, selectResponse!.Value);
                    break;
                }
                case TraceState.CorpPay:
                {
                    var selectResponse = response as SelectCreditSourcesResponse;
                    mGameSession.RulesInterface.PayCreditsFromSources(PlayerSide.Corporation,
                        selectResponse!.ChosenSources,
                        mGameSession.GameState.TraceSource!.AbilitySource.Ability,
                        mGameSession.GameState.TraceSource!.AbilitySource.Data.SourceCard!);     
                    mGameSession.GameState.TraceState = TraceState.RunnerDeclare;
                    break;
                }
                case TraceState.RunnerDeclare:
                {
                    var selectResponse = response as NumericDecisionResponse;
                    mGameSession.GameState.TraceRunnerBoost = selectResponse!.Value;
                    mGameSession.GameState.TraceState = TraceState.RunnerPay;
                    mGameSession.PlayerLog.BoostTrace(PlayerSide.Runner, selectResponse!.Value);
                    break;
                }
                case TraceState.RunnerPay:
                {
                    var selectResponse = response as SelectCreditSourcesResponse;
                    mGameSession.RulesInterface.PayCreditsFromSources(PlayerSide.Runner,
                        selectResponse!.ChosenSources,
                        mGameSession.GameState.TraceSource!.AbilitySource.Ability,
                        mGameSession.GameState.TraceSource!.AbilitySource.Data.SourceCard!);
                    mGameSession.RulesInterface.EndTrace();
                    break;
                }
                default:
                    break;
            }
        }

        /// <summary>
        /// One card is discarded per response, and only the first chosen ID is used. The card goes
        /// to the back of Archives for the Corp or of the Heap for the Runner. A discard record is
        /// then added to turn history before the engine is notified.
        /// </summary>
        void HandleEotDiscardResponse(DecisionResponse response)
        {
            var selectResponse = response as ChooseCardsResponse;
            
            var instance = mGameSession.GameState.GetInstanceFromId(selectResponse!.ChosenCards[0]);
            mGameSession.PlayerLog.TrashForEndOfTurn(mSide, instance);
            
            if (mSide == PlayerSide.Corporation)
            {
                // Revert change to RnD visbility caused by reslution of Jackson Howard's reveal
                foreach (var card in mGameSession.GameState.HQ.Hand)
                {
                    // The override is cleared on every card in HQ, not just the discarded one,
                    // before the card is moved.
                    card.RunnerVisibilityOverride = false;
                }
                
                mGameSession.RulesInterface.MoveCardInstanceToZoneBack(instance.InstanceID, CardInstanceZoneType.Archives);
            }
            
            if (mSide == PlayerSide.Runner)
            {
                mGameSession.RulesInterface.MoveCardInstanceToZoneBack(instance.InstanceID, CardInstanceZoneType.Heap);
            }
            
            // Mark as eot discarded so other effects can trigger off it
            mGameSession.GameState.TurnHistory.AddDiscardEOTRecord(instance);
            // Called last, so whatever the engine does next sees the card already moved and
            // recorded in turn history.
            mGameSession.TimingEngine.DiscardMade();
        }
        
        /// <summary>
        /// Index 1 takes a mulligan and any other index keeps the hand. For a mulligan, the hand
        /// goes back into the deck card by card, the deck is shuffled and a new starting hand is
        /// drawn. The engine is notified whether or not a mulligan was taken.
        /// </summary>
        void HandleMulliganResponse(DecisionResponse response)
        {
            var selectResponse = response as SelectSimpleOptionResponse;
            
            if (selectResponse!.ChosenIndices[0] == 1)
            {
                var gs = mGameSession.GameState;
                if (mSide == PlayerSide.Corporation)
                {
                    // Always moves element 0 and re-reads the count. The loop depends on each move
                    // removing the card from the hand; otherwise it would never end.
                    while (gs.HQ.Hand.Count > 0)
                    {
                        mGameSession.RulesInterface.MOVE_CARD_INTERNAL(gs.HQ.Hand[0], CardInstanceZoneType.RnD);
                    }
                    mGameSession.RulesInterface.Shuffle(CardInstanceZoneType.RnD);
                    mGameSession.RulesInterface.DrawStartingHand(PlayerSide.Corporation);
                }
                if (mSide == PlayerSide.Runner)
                {
                    // The Runner's grip is read through GripCountForRevealOrTrash and
                    // GetGripForRevealOrTrash, both re-fetched on each pass for the same reason.
                    while (gs.GripCountForRevealOrTrash > 0)
                    {
                        mGameSession.RulesInterface.MOVE_CARD_INTERNAL(gs.GetGripForRevealOrTrash()[0], CardInstanceZoneType.Stack);
                    }
                    mGameSession.RulesInterface.Shuffle(CardInstanceZoneType.Stack);
                    mGameSession.RulesInterface.DrawStartingHand(PlayerSide.Runner);
                }
            }
            mGameSession.TimingEngine.MulliganChoiceSubmitted();
        }
        
        /// <summary>
        /// Accepts only an AvailableActionsResponse. Return logs the choice and ends the access;
        /// steal and basic trash start their own flows in the engine. Activate is the only other
        /// type allowed.
        /// </summary>
        void HandleAccessActionResponse(DecisionResponse response)
        {
            var aaResp = response as AvailableActionsResponse;
            if (aaResp != null)
            {
                if (aaResp.ChosenAction.Type == PlayerActionType.ReturnAccessedCard)
                {
                    mGameSession.PlayerLog.AccessReturn();
                    mGameSession.TimingEngine.AccessActionChosen();
                }
                else if (aaResp.ChosenAction.Type == PlayerActionType.StealAccessedCard)
                {
                    mGameSession.TimingEngine.BeginSteal();
                }
                else if (aaResp.ChosenAction.Type == PlayerActionType.BasicAccessTrash)
                {
                    // Basic trash uses the shared BasicTrash ability from game state as its
                    // source.
                    mGameSession.TimingEngine.BeginBasicAccessTrash(mGameSession.GameState.BasicTrash);
                }
                else
                {
                    Asserts.True(aaResp.ChosenAction.Type == PlayerActionType.Activate, $"Invalid action type {aaResp.ChosenAction.Type} submitted during access");
                    
                    // Treat as additional paid credits payment by redirecting the response to a more common pathway to process it
                    HandleAvailableActionsResponse(aaResp);
                }
            }
            else
            {
                throw new Exception($"Response type {response.GetType()} doesn't make sense for access action response");
            }
        }
        
        /// <summary>
        /// Resolves the player's choice into one concrete card, logs it, and starts access by
        /// creating a BeginAccessEffect for that card.
        /// </summary>
        void HandleChooseAccessResponse(DecisionResponse response)
        {
            var chooseAccessResp = response as ChooseNextAccessResponse;
            if (chooseAccessResp != null)
            {
                CardInstance? next = null;
                if (chooseAccessResp.ChoiceType == NextAccessChoiceType.KnownCard)
                {
                    next = mGameSession.GameState.GetInstanceFromId(chooseAccessResp.KnownCardId);
                }
                else if (chooseAccessResp.ChoiceType == NextAccessChoiceType.NextHQ)
                {
                    // A random HQ access picks uniformly among hand cards not yet accessed.
                    // Next(count) returns 0 through count-1, so 3 unseen cards give index 0, 1 or
                    // 2.
                    var unseen = mGameSession.GameState.HQ.Hand.Where(card => !mGameSession.GameState.AccessedCards.Contains(card)).ToList();
                    next = unseen[mGameSession.GameState.RNG.Next(unseen.Count)];

                    // The random pick is made first. It is replaced only if a title is set in
                    // HACK_ForceHQAccessByTitleIfPossible and an unseen card has that exact title;
                    // the first such card wins.
                    if (mGameSession.GameState.HACK_ForceHQAccessByTitleIfPossible != "")
                    {
                        var matched = unseen.Where(card => card.Info.Title == mGameSession.GameState.HACK_ForceHQAccessByTitleIfPossible)
                            .FirstOrDefault();

                        if (matched != null)
                        {
                            next = matched;
                        }
                    }
                }
                else if (chooseAccessResp.ChoiceType == NextAccessChoiceType.NextRnD)
                {
                    // R&D access is not random. The deck is scanned from index 0 and the first
                    // card not yet accessed is taken, so repeated accesses walk through the deck
                    // in list order.
                    for (int i = 0; i < mGameSession.GameState.RnD.Deck.Count; i++)
                    {
                        CardInstance card = mGameSession.GameState.RnD.Deck[i];
                        if (!mGameSession.GameState.AccessedCards.Contains(card))
                        {
                            next = card;
                            break;
                        }
                    }

                    // Throws when every card in R&D has already been accessed.
                    if (next == null)
                    {
                        throw new Exception("Somehow we thought we could take more random access cards from R&D than it had.");
                    }
                }
                else
                {
                    Asserts.Unreachable();
                }

                mGameSession.PlayerLog.ChooseNextAccess(chooseAccessResp.ChoiceType, next!);
                mGameSession.TimingEngine.CreateGameInvokedEffects(new BeginAccessEffect(next!));
            }
            else
            {
                throw new Exception($"Response type {response.GetType()} doesn't make sense for choose next access reponse");
            }
        }

        /// <summary>
        /// Rebuilds the client's action model, which carries IDs, into an AvailableAction holding
        /// live objects, then dispatches on its type. Most types log and hand the action to a Begin
        /// call on the timing engine. ClickForCredit and the auto pump and break settings are
        /// applied directly here.
        /// </summary>
        void HandleAvailableActionsResponse(AvailableActionsResponse? aaResp)
        {
            // Extract the action
            var actionModel = aaResp!.ChosenAction;
            var c1 = mGameSession.GameState.GetInstanceFromId(actionModel.Card1Id);
            var c2 = mGameSession.GameState.GetInstanceFromId(actionModel.Card2Id);
            var server = mGameSession.GameState.GetServerByID(actionModel.ServerId);
            // The ability is matched by AbilityId first among the card's final paid abilities,
            // then among its rules' paid interrupt abilities. With no card or no match it is null.
            var ability = c1?.GetFinalPaidAbilities()?.FirstOrDefault(a => a.AbilityId == actionModel.AbilityId) ??
                          c1?.CardRules?.GetPaidInterruptAbilities()?.FirstOrDefault(a => a.AbilityId == actionModel.AbilityId);
            // An AbilityActivationSourceId of -1 means there is no source. Any other value takes
            // the activation the engine is currently executing instead of looking the ID up.
            // withinRTA is true exactly when such a source was found.
            var abilityActSource = actionModel.AbilityActivationSourceId != -1 ? mGameSession.TimingEngine.GetExecutingAbilityActivation() : null;
            var withinRTA = abilityActSource != null;
            AbilityActivation? pendingTrigger = null;
            // A TriggerId of -1 means no trigger. Otherwise the activation is taken from the
            // reaction window's activatable instances when a window is open, or else from the
            // prevention trigger instances. First throws if the ID is not present.
            if (actionModel.TriggerId != -1)
            {
                if (mGameSession.TimingEngine.InReactionWindow())
                {
                    pendingTrigger = mGameSession.TimingEngine.GetActivatableReactionWindowInstances().First(t => t.AbilityActivationId == actionModel.TriggerId);
                }
                else
                {
                    pendingTrigger = mGameSession.TimingEngine.GetPreventionTriggerInstances().First(t => t.AbilityActivationId == actionModel.TriggerId);
                }
            }
            bool inReactionWindow = mGameSession.TimingEngine.InReactionWindow();
            // Cards in ColdStorage may appear in a response only while a reaction window is open.
            Asserts.True((c1 == null || c1.Zone != CardInstanceZoneType.ColdStorage) || inReactionWindow, "Should never be submitting responses involving cards in Cold Storage");
            Asserts.True((c2 == null || c2.Zone != CardInstanceZoneType.ColdStorage) || inReactionWindow, "Should never be submitting responses involving cards in Cold Storage");
            // Cost modifiers and ignore flags are copied unchanged from the model and travel on
            // the action to whatever procedure is started below.
            AvailableAction action = new AvailableAction
            {
                Type = actionModel.Type,
                Card1 = c1,
                Card2 = c2,
                Server = server,
                Ability = ability,
                AbilityActivationSource = abilityActSource,
                DestinationIndex = actionModel.DestinationIndex,
                PendingTrigger = pendingTrigger,
                IgnoreAllCosts = actionModel.IgnoreAllCosts,
                CreditCostModifier = actionModel.CreditCostModifier,
                InstallRezTotalDiscount = actionModel.InstallRezTotalDiscount,
                InstallDiscountAmount = actionModel.InstallDiscountAmount,
                IgnoreCreditCosts = actionModel.IgnoreCreditCosts,
                IgnoreInstallCosts = actionModel.IgnoreInstallCosts,
                IgnoreAdditionalCosts = actionModel.IgnoreAdditionalCosts,
                RemoveFromGameAfterResolvingEventOrOp = actionModel.RemoveFromGameAfterResolvingEventOrOp,
                FaceUp = actionModel.FaceUp,
            };

            switch (action.Type)
            {
                case PlayerActionType.ClickToDraw:
                    mGameSession.PlayerLog.BasicDraw(mSide);
                    mGameSession.TimingEngine.BeginBasicDraw(action,
                        mSide,
                        mGameSession.GameState.BasicAction_CorpDraw,
                        mGameSession.GameState.BasicAction_RunnerDraw);
                    break;
                case PlayerActionType.Wish:
                    mGameSession.PlayerLog.Wish(mSide);
                    mGameSession.TimingEngine.BeginWish(action,
                        mSide,
                        mGameSession.GameState.BasicAction_CorpWish,
                        mGameSession.GameState.BasicAction_RunnerWish);
                    break;
                case PlayerActionType.ClickForCredit:
                    mGameSession.PlayerLog.BasicCredit(mSide);
                    // Outside an RTA, gaining a credit is an action: one click is spent, the
                    // action goes into turn history and the engine is told an action was taken,
                    // all before the credit is added. Inside an RTA only the credit is added,
                    // followed by RtaChosen. Example: 3 clicks outside an RTA become 2 clicks and
                    // one more credit.
                    if (!withinRTA)
                    {
                        mGameSession.RulesInterface.SpendClicks(mSide, 1);
                        mGameSession.GameState.TurnHistory.AddActionTakenRecord(action);
                        mGameSession.TimingEngine.ActionTaken();
                    }
                    mGameSession.RulesInterface.AddCreditsToPool(mSide, 1, null);
                    if (withinRTA)
                    {
                        mGameSession.TimingEngine.RtaChosen(action);
                    }
                    break;
                case PlayerActionType.Purge:
                    mGameSession.PlayerLog.BasicPurge();
                    mGameSession.TimingEngine.BeginBasicPurge(action, mGameSession.GameState.BasicAction_PurgeVirusCounters);
                    break;
                case PlayerActionType.ShakeTag:
                    mGameSession.PlayerLog.BasicLoseTag();
                    mGameSession.TimingEngine.BeginBasicShakeTag(action, mGameSession.GameState.BasicAction_ShakeTag);
                    break;
                case PlayerActionType.TagTrash:
                    mGameSession.PlayerLog.BasicTrashResource(action.Card1!);
                    mGameSession.TimingEngine.BeginBasicTagTrash(action, mGameSession.GameState.BasicAction_TagTrash);
                    break;
                case PlayerActionType.InstallRunner:
                    mGameSession.TimingEngine.BeginRunnerInstall(action);
                    break;
                case PlayerActionType.InstallCorp:
                    if (action.Card1!.Info.Type == CardType.ICE)
                    {
                        mGameSession.TimingEngine.BeginIceInstall(action);
                    }
                    else
                    {
                        mGameSession.TimingEngine.BeginServerInstall(action);
                    }
                    break;
                // Run records the action in turn history itself, after starting run initiation.
                // The other Begin calls in this switch record nothing here.
                case PlayerActionType.Run:
                    mGameSession.TimingEngine.BeginRunInitiation(action);
                    mGameSession.GameState.TurnHistory.AddActionTakenRecord(action);
                    break;
                // In a reaction window, passing is sent as trigger choice -1. Outside an RTA it is
                // an ordinary priority pass, and inside an RTA it is reported as the RTA choice.
                case PlayerActionType.PassPriority:
                    if (mGameSession.TimingEngine.InReactionWindow())
                    {
                        mGameSession.TimingEngine.PickNextAbilityToResolve(-1);
                    }
                    else if(!withinRTA)
                    {
                        OnPassPriority();
                    }
                    else if (action.AbilityActivationSource != null)
                    {
                        mGameSession.TimingEngine.RtaChosen(action);
                    }
                    break;
                case PlayerActionType.PassPrevention:
                    OnPassPreventionWindow();
                    break;
                case PlayerActionType.PlayEventOrOp:
                    mGameSession.TimingEngine.BeginPlayEventOrOp(action, mSide);
                    break;
                case PlayerActionType.Advance:
                    mGameSession.TimingEngine.BeginAdvance(action, mSide);
                    break;
                case PlayerActionType.Activate:
                    mGameSession.TimingEngine.BeginActivate(action, mSide);
                    break;
                case PlayerActionType.Rez:
                    mGameSession.TimingEngine.BeginRez(action, mSide);
                    break;
                case PlayerActionType.Score:
                    mGameSession.TimingEngine.BeginScore(action, mSide);
                    break;
                case PlayerActionType.SelectTrigger:
                    // Passes the raw TriggerId from the model, not the PendingTrigger resolved
                    // above.
                    mGameSession.TimingEngine.PickNextAbilityToResolve(aaResp.ChosenAction.TriggerId);
                    break;
                // The three auto options only set which card the session uses for automatic
                // pumping or breaking. No procedure starts and the engine is not advanced.
                case PlayerActionType.AutoPump:
                    mGameSession.AutoPumpCard = action.Card1!;
                    break;
                case PlayerActionType.AutoBreak:
                    mGameSession.AutoBreakCard = action.Card1!;
                    break;
                case PlayerActionType.AutoPumpAndBreak:
                    mGameSession.AutoPumpCard = action.Card1!;
                    mGameSession.AutoBreakCard = action.Card1!;
                    break;
                default:
                    throw new Exception($"ExecuteResponse: no handler for AvailableActionsResponse type {action.Type}");
            }
        }
        
        /// <summary>
        /// Has three cases: ICE, a non-ICE Corp install into a server, and a Runner program. Each
        /// trashes the chosen cards, keeps them in PendingInstallTrashes and moves the procedure to
        /// cost payment. ICE and server installs recompute costs after trashing, while programs
        /// reuse ComputedCost. A card matching no case leaves the procedure unchanged.
        /// </summary>
        void HandleInstallTrashResponse(DecisionResponse response)
        {
            var ap = mGameSession.TimingEngine.GetActiveActionProcedure();
            var action = ap.PendingAction;
            if (action!.Card1!.Info.Type == CardType.ICE)
            {
                var trashed = (response as ChooseCardsResponse)!.ChosenCards.Select(id => mGameSession.GameState.GetInstanceFromId(id)).ToList();
                if (trashed.Any())
                {
                    // The insertion index drops by one for each trashed ICE that sat below it.
                    // This must run before TrashCardsDirect, while those ICE are still in the
                    // server's list. Example: DestinationIndex 3 with ICE trashed at positions 0
                    // and 4 leaves 2.
                    if (action.DestinationIndex != -1)
                    {
                        // Correct the indices into the Ice for where the card will be placed.
                        int amountTrashed = 0;
                        foreach (var t in trashed)
                        {
                            if (action.Server!.Ice.IndexOf(t) < action.DestinationIndex)
                            {
                                amountTrashed++;
                            }
                        }
                        action.DestinationIndex -= amountTrashed;
                    }
                    mGameSession.RulesInterface.TrashCardsDirect(trashed, null, TrashReason.CorpInstall);
                    ap.PendingInstallTrashes.AddRange(trashed);

                }
                // Install costs are computed only after the trash has happened.
                var finalCost = mGameSession.GameState.GetActionCosts(action, SpendingType.Install);
                mGameSession.TimingEngine.TransitionToCostPayment(ap, finalCost);
            }
            else if (action!.Server != null && action!.Card1!.Info.Type != CardType.ICE)
            {
                // The chosen cards are appended to PendingInstallTrashes, and then the whole list
                // is trashed, including any entries already on it.
                foreach (var t in (response as ChooseCardsResponse)!.ChosenCards.Select(id => mGameSession.GameState.GetInstanceFromId(id)))
                {
                    ap.PendingInstallTrashes.Add(t);
                }
                mGameSession.RulesInterface.TrashCardsDirect(ap.PendingInstallTrashes, null, TrashReason.CorpInstall);
                var finalCost = mGameSession.GameState.GetActionCosts(action, SpendingType.Install);
                mGameSession.TimingEngine.TransitionToCostPayment(ap, finalCost);
            }
            else if(action!.Card1!.IsProgram)
            {
                var trashed = (response as ChooseCardsResponse)!.ChosenCards.Select(id => mGameSession.GameState.GetInstanceFromId(id)).ToList();
                // Programs replace the list with SetElements instead of appending, and use
                // TrashReason.RunnerInstall.
                ap.PendingInstallTrashes.SetElements(trashed);
                mGameSession.RulesInterface.TrashCardsDirect(ap.PendingInstallTrashes, null, TrashReason.RunnerInstall);
                mGameSession.TimingEngine.TransitionToCostPayment(ap, ap.ComputedCost);
            }
        }
        
        // We're in the middle of an action and awaiting player input, so all inputs should be concerning selecting sources from which to pay credits
        void HandleCostPaymentResponse(DecisionResponse response)
        {
            // Four branches are tried in order: choosing an install discount amount, choosing X,
            // paying from credit sources, and choosing cards for an effect cost.
            var ap = mGameSession.TimingEngine.GetActiveActionProcedure();
            var action = ap?.PendingAction;

            // For a Corp install with a total discount available, a negative InstallDiscountAmount
            // makes the next numeric response the discount amount. After this branch the amount is
            // at least 0, so the player is asked only once.
            if (action != null && action.Type == PlayerActionType.InstallCorp && action.InstallRezTotalDiscount > 0 && action.InstallDiscountAmount < 0)
            {
                // Determine discount amount
                var selectResponse = response as NumericDecisionResponse;
                Asserts.True(selectResponse != null);

                // Negative input is clamped to 0, and the credits owed never fall below 0.
                // Example: 5 credits owed and a chosen discount of 7 sets InstallDiscountAmount to
                // 7, lowers CreditCostModifier by 7 and leaves 0 owed.
                int discount = Math.Max(0, selectResponse.Value);
                action.InstallDiscountAmount = discount;
                action.CreditCostModifier -= discount;
                // Clearing XCredits also keeps the X branch from handling a later response.
                mGameSession.TimingEngine.PendingCosts!.XCredits = null;
                mGameSession.TimingEngine.PendingCosts!.Credits = Math.Max(0, mGameSession.TimingEngine.PendingCosts!.Credits - discount);
                mGameSession.TimingEngine.PayUntilInput();
                // Returns right after its own PayUntilInput, so the call at the end of the method
                // does not run a second time.
                return;
            }
            else if (mGameSession.TimingEngine.PendingCosts!.XCredits != null)
            {
                // The number is added to the credits owed and also stored as the engine's X.
                // Example: 2 fixed credits and X chosen as 3 leave 5 owed and X equal to 3.
                var selectResponse = response as NumericDecisionResponse;
                mGameSession.TimingEngine.PendingCosts.XCredits = null;
                mGameSession.TimingEngine.PendingCosts.Credits += selectResponse!.Value;
                mGameSession.TimingEngine.X = selectResponse!.Value;
                mGameSession.TimingEngine.PayUntilInput();
                return;
            }
            else if (response is SelectCreditSourcesResponse)
            {
                var selectResponse = response as SelectCreditSourcesResponse;
                
                // Credits owed are zeroed before paying, so the chosen sources settle the whole
                // credit cost in this one response.
                mGameSession.TimingEngine.PendingCosts!.Credits = 0;

                Ability? ability = null;
                CardInstance? cardCause = null;
                var ws = mGameSession.TimingEngine.GetWaitState();
                // The ability and card charged are those of the executing activation during a
                // nested cost, or of the pending Activate action. For any other action both stay
                // null.
                if (ws != null && ws.Reason == WaitReason.PayNestedCost)
                {
                    var paySource = mGameSession.TimingEngine.GetExecutingAbilityActivation();
                    ability = paySource?.Ability;
                    cardCause = paySource?.Data.SourceCard;                    
                }
                else if(ap.PendingAction?.Type == PlayerActionType.Activate)
                {
                    ability = ap.PendingAction.Ability;
                    cardCause = ap.PendingAction!.Card1;
                }

                // Credits come from whichever player the current request is asking, not
                // necessarily mSide.
                mGameSession.RulesInterface.PayCreditsFromSources(mGameSession.GetCurrentRequest().DecidingPlayer,
                    selectResponse!.ChosenSources,
                    ability,
                    cardCause!);
            }
            else if(response is ChooseCardsResponse)
            {
                var selectResponse = response as ChooseCardsResponse;

                AbilityActivation? payingFor = null;
                if (mGameSession.TimingEngine.GetWaitState().Reason == WaitReason.PayNestedCost)
                {
                    payingFor = mGameSession.TimingEngine.GetExecutingAbilityActivation();
                }
                
                var context = mGameSession.TimingEngine.CreateEffectCostContextForPendingActionOrAbilityInProgress(payingFor?.Data);

                // Resolve the trash cost by generating then initializing a TrashEffect
                // Avoid OnResolve to avoid making a special Trash(TrashReason.Cost) adapter effect
                var costToPay = mGameSession.TimingEngine.PendingCosts!.EffectCosts[0];
                // Only the first pending effect cost is resolved per response, and it is removed
                // afterwards so the next response addresses the following one.
                var cards = selectResponse!.ChosenCards.Select(id => mGameSession.GameState.GetInstanceFromId(id)).ToList();
                // Each effect built from the chosen cards is initialized with the context's source
                // card and the paying activation. Any TrashEffect is relabelled with
                // TrashReason.Cost before it is activated directly.
                foreach (var cost in costToPay.EffectsFunc(context, cards))
                {
                    cost.Initialize(mGameSession, context.SourceCard, payingFor);

                    if (cost is TrashEffect)
                    {
                        (cost as TrashEffect).mReason = TrashReason.Cost;
                    }
                    cost.OnActivate();
                }
                
                mGameSession.TimingEngine.PendingCosts.EffectCosts.RemoveAt(0);
            }
            else
            {
                Asserts.Fail("No handler for cost response type: " + response.GetType());
            }
            
            // Reached after the credit-source and card branches, so payment resumes and continues
            // until the engine needs more input.
            mGameSession.TimingEngine.PayUntilInput();
        }

        #region Human Input
        /// <summary>
        /// Called from the priority pass branch of HandleAvailableActionsResponse when no reaction
        /// window is open and no RTA source exists.
        /// </summary>
        public void OnPassPriority()
        {
            mGameSession.TimingEngine.PassPriority();
        }

        /// <summary>
        /// Called for a PassPrevention action.
        /// </summary>
        public void OnPassPreventionWindow()
        {
            mGameSession.TimingEngine.PassPreventionWindow();
        }

        /// <summary>
        /// JackOut and Continue each log the choice and then tell the engine. Any other choice
        /// value does nothing.
        /// </summary>
        public void HandleJackOutOrContinueResponse(DecisionResponse response)
        {
            var jreply = response as JackOutOrContinueDecisionResponse;

            var decision = jreply.Choice;
            if (decision == JackOutDecision.JackOut)
            {
                mGameSession.PlayerLog.JackOut();
                mGameSession.TimingEngine.JackOut();
            }
            else if (decision == JackOutDecision.Continue)
            {
                mGameSession.PlayerLog.ContinueRun();
                mGameSession.TimingEngine.ContinueRun();
            }
        }
        #endregion
    }
}
