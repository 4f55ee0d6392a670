/*
 * Works out what the deciding player may do next and publishes it as one DecisionRequest, while
 * also writing the Prompt, OpponentPrompt and PassInformation texts into the game state.
 * DetermineLegalActions clears the pending request, reads the timing engine's wait state and runs
 * a series of independent checks keyed on the wait reason, trace state, psi state and search
 * parameters. Open-ended choices pile AvailableAction entries into a single
 * AvailableActionsRequest through AddAvailableAction. Fixed-form choices install one specialised
 * request through SetDecisionRequest, and that call throws if any request already exists, so a
 * single state must never do both. The static ProcessProposedAction expands a partly specified
 * action into its legal concrete variants. Private helpers build the cost-payment, install-trash
 * and auto-break offers.
 */
using System;
using System.Collections.Generic;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner.Engine
{
    /// <summary>
    /// Holds at most one pending DecisionRequest for its GameSession. The request is rebuilt on
    /// each DetermineLegalActions call and handed back to the caller.
    /// </summary>
    public class LegalActions
    {
        /// <summary>
        /// The session supplies the game state, the timing engine, both player interfaces and the
        /// ConvenientMode flag that every check below reads.
        /// </summary>
        private readonly GameSession mGameSession;
        /// <summary>
        /// Either an AvailableActionsRequest that grows one action at a time or exactly one other
        /// request type. It is reset to null at the start of each DetermineLegalActions call.
        /// </summary>
        private DecisionRequest mCurrentRequest;
        /// <summary>
        /// This property is evaluated on every access, so it always follows whatever GameState the
        /// session currently holds.
        /// </summary>
        private CGameState GameState => mGameSession.GameState;
        public LegalActions(GameSession gs)
        {
            mGameSession = gs;
        }

        /// <summary>
        /// Enforces the one-request-per-determination rule. Any request already present makes this
        /// throw, including an AvailableActionsRequest started by AddAvailableAction. A wait state
        /// that offers listed actions therefore cannot also set a numeric, card or option request.
        /// </summary>
        public void SetDecisionRequest(DecisionRequest req)
        {
            if (mCurrentRequest != null)
            {
                throw new Exception("Already have a request set. This means there are simultaneous possible request, which is not legal");
            }

            mCurrentRequest = req;
        }

        /// <summary>
        /// Builds every legal corp install variant of one card. It crosses each candidate server
        /// with each allowed face-up setting and keeps only the combinations that pass the install
        /// rules, the type-to-server rule and the payment check. With a proposedAction, each result
        /// is a shallow copy that keeps the caller's other fields. The result is empty when the
        /// card cannot be installed at all.
        /// </summary>
        private static List<AvailableAction> GetLegalCorpInstallActions(
            CGameState gameState,
            CardInstance card,
            PlayerSide decidingPlayer,
            AvailableAction proposedAction = null,
            List<Server> allowedServers = null)
        {
            if (allowedServers == null)
            {
                // With no server list given, every existing server is tried and one extra null
                // entry is also tried.
                allowedServers = gameState.Servers.Append<Server>(null).ToList();
            }
            var ret = new List<AvailableAction>();
            if (!card.CorpInstallable || !card.CanPlay())
            {
                return ret;
            }

            // By default only the face-down variant is built. For agendas, an effect that forces
            // face-up leaves only true, and an effect that merely permits face-up gives both. For
            // example, an agenda with a permitting effect and no forcing effect yields up to two
            // actions per server.
            var faceUpChoices = new[] { false };
            if (card.Info.Type == CardType.Agenda)
            {
                var effects = gameState.GetStateEffects();
                var canInstallFaceupAgenda = effects.Any(e => e.CanInstallAgendasFaceup());
                var mustInstallFaceupAgenda = effects.Any(e => e.MustInstallFaceup(card));
                if (mustInstallFaceupAgenda)
                {
                    faceUpChoices = new[] { true };
                }
                else if (canInstallFaceupAgenda)
                {
                    faceUpChoices = new[] { false, true };
                }
            }

            foreach (var server in allowedServers)
            {
                foreach (var faceUp in faceUpChoices)
                {
                    // A fresh action is built per combination, so each candidate carries its own
                    // Server and FaceUp values instead of sharing one object.
                    var action = proposedAction == null ? new AvailableAction
                    {
                        Type = PlayerActionType.InstallCorp,
                        Card1 = card,
                    } : proposedAction.GetShallowCopy();
                    action.Server = server;
                    action.FaceUp = faceUp;
                    // ICE and upgrades may go to any server entry. Every other card type is
                    // limited to the null entry or a RemoteServer.
                    var serverSatisfiesTypeRequirements = card.Info.Type == CardType.ICE || server == null || server is RemoteServer || card.Info.Type == CardType.Upgrade;
                    // When a caller proposed the action, the proposal-aware host check is used.
                    // Otherwise the server-only variant is used.
                    var canInstallOnThisServer = card.CardRules.CanInstall(server)
                        && (proposedAction != null
                        ? card.CanInstallCardToThisServer(proposedAction, server)
                        : card.CanInstallCardToThisServer_Unimplemented(server));
                    var installCosts = gameState.GetActionCosts(action, SpendingType.Install);
                    // Operator precedence reads this as (ICE and non-null server) or CanPayCosts.
                    // ICE placed onto an existing server therefore skips the payment check here,
                    // and every other combination must be affordable.
                    var canPayForInstallAction = card.Info.Type == CardType.ICE && server != null || gameState.CanPayCosts(card, installCosts, SpendingType.Install, decidingPlayer);
                    if (canInstallOnThisServer && canPayForInstallAction && serverSatisfiesTypeRequirements)
                    {
                        ret.Add(action);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// The overloads below all end in the five-argument form. Fields they do not take are left
        /// null, or false for FaceUp.
        /// </summary>
        public void AddAvailableAction(PlayerActionType type)
        {
            AddAvailableAction(type, null, null, null);
        }

        public void AddAvailableAction(PlayerActionType type, CardInstance card)
        {
            AddAvailableAction(type, card, null, null);
        }

        public void AddAvailableAction(PlayerActionType type, CardInstance card1, CardInstance card2)
        {
            AddAvailableAction(type, card1, card2, null);
        }

        /// <summary>
        /// This overload leaves Card2 empty and forwards server and faceUp, which suits install or
        /// run actions aimed at a server.
        /// </summary>
        public void AddAvailableAction(PlayerActionType type, CardInstance card, Server server, bool faceUp = false)
        {
            AddAvailableAction(type, card, null, server, faceUp);
        }

        public void AddAvailableAction(PlayerActionType type, Server server)
        {
            AddAvailableAction(type, null, null, server);
        }


        public void AddAvailableAction(PlayerActionType type, CardInstance card1, CardInstance card2, Server server, bool faceUp = false)
        {
            var a = new AvailableAction()
            {
                Type = type,
                Card1 = card1,
                Card2 = card2,
                Server = server,
                FaceUp = faceUp,
            };

            AddAvailableAction(a);
        }

        /// <summary>
        /// Creates the AvailableActionsRequest lazily on the first added action. If a different
        /// request type was set earlier in the same determination, it throws instead of mixing the
        /// two. Each action is stored in its model form.
        /// </summary>
        public void AddAvailableAction(AvailableAction action)
        {
            if (mCurrentRequest == null)
            {
                mCurrentRequest = new AvailableActionsRequest();
            }
            var r = mCurrentRequest as AvailableActionsRequest;
            if (r == null)
            {
                throw new Exception("Already have a request set. This means there are simultaneous possible request, which is not legal");
            }
            r.Actions.Add(action.ToModel());
        }

        /// <summary>
        /// The wait-reason checks below are separate ifs, not an else-if chain. One Click wait runs
        /// the shared click block, one side-specific block, the Wish offer and, in convenient mode,
        /// the paid-ability block. Trace, psi and search checks run whatever the wait reason is. It
        /// throws when nothing was produced and there are no resolution-time actions.
        /// </summary>
        public DecisionRequest DetermineLegalActions()
        {
            // Clearing first keeps the previous call's request from making SetDecisionRequest
            // throw, and stops old actions from leaking into this result.
            mCurrentRequest = null;
            var ws = mGameSession.TimingEngine.GetWaitState();
            // The deciding player comes from the wait state, not from the active player, so it can
            // be the non-active side during windows and interrupts.
            var decidingPlayer = ws.Player;
            var activePlayer = GameState.GetActivePlayer();



            // Handle Mulligans
            if (ws.Reason == WaitReason.Mulligan)
            {
                // A single-choice request with both options enabled. Index 0 keeps the hand and
                // index 1 takes the mulligan.
                var request = new SelectSimpleOptionRequest()
                {
                    Options = new List<string> { "Keep Hand", "Take a Mulligan" },
                    EnabledOptions = new List<bool> { true, true },
                    Minimum = 1,
                    Maximum = 1,
                };
                mGameSession.GameState.Prompt = "Mulligan?";
                mGameSession.GameState.OpponentPrompt = "Waiting for opponent to mulligan...";
                SetDecisionRequest(request);
            }

            if (ws.Reason == WaitReason.Click)
            {
                mGameSession.GameState.Prompt = "Take an action";
                mGameSession.GameState.OpponentPrompt = "Waiting for opponent to take an action...";
                // Drawing is offered only when the side's basic draw ability passes
                // CanActivateAbility with no source card. Click-for-credit is offered on every
                // click wait without a check.
                var drawAbility = (decidingPlayer == PlayerSide.Runner)
                ? mGameSession.RunnerInterface.GetBasicDrawAbility()
                : mGameSession.CorpInterface.GetBasicDrawAbility();
                if (CanActivateAbility(decidingPlayer, null, drawAbility))
                {
                    AddAvailableAction(PlayerActionType.ClickToDraw);
                }
                
                AddAvailableAction(PlayerActionType.ClickForCredit);
                
                // The corporation plays from the HQ hand. The runner uses the grip as filtered for
                // play or install.
                var cards = (decidingPlayer == PlayerSide.Corporation)
                ? mGameSession.GameState.HQ.Hand
                : mGameSession.GameState.GetGripForPlayOrInstall();
                
     
                // for each event in hand check if it can be played (cost to play, and being in valid state for playing)
                foreach (var card in cards)
                {
                    if (card.Info.Type == CardType.Event || card.Info.Type == CardType.Operation)
                    {
                        // This action is never offered. It exists only so GetActionCosts can work
                        // out the play cost of this card.
                        var fakeAction = new AvailableAction
                        {
                            Type = PlayerActionType.PlayEventOrOp,
                            Card1 = card
                        };
                        var cost = GameState.GetActionCosts(fakeAction, SpendingType.Play);
                        var canPayCosts = GameState.CanPayCosts(card, cost, SpendingType.Play, decidingPlayer);
                        var cardCanBePlayed = card.CanPlay() && canPayCosts;
                        if (cardCanBePlayed && canPayCosts)
                        {
                            {
                                // Adds one play action per in-play card that is a valid host for
                                // this card, with the host carried in Card2.
                                foreach (CardInstance ci in GameState.AllCardInstances)
                                {
                                    var isValidHostedInstall = mGameSession.GameState.IsValidHostedInstall(card, ci);
                                    if (ci.IsInPlayArea() && isValidHostedInstall)
                                    {
                                        AddAvailableAction(PlayerActionType.PlayEventOrOp, card, ci);
                                    }
                                }
                                // Cards that need a host get only the hosted variants above. All
                                // other cards also get an unhosted entry and, where it applies,
                                // targeted entries.
                                if(!card.CardRules.RequiresHost)
                                {
                                    var playAbilities = card.CardRules.GetPlayAbilities();
                                    // Target expansion is tried only when the card has exactly one
                                    // play ability, and only its first instruction is inspected.
                                    var playAbility = playAbilities.Count == 1 ? playAbilities.First() : null;
                                    if (playAbility != null)
                                    {
                                        var instructionDefinition = playAbility.Instructions.First();
                                        // The null-conditional yields null when there are no
                                        // generators, and that compares unequal to 1, so such
                                        // cards skip expansion.
                                        var hasSingleOptionalTarget = instructionDefinition.TargetGenerators?.Length == 1;
                                        if (hasSingleOptionalTarget) 
                                        {
                                            // Preview invocation data lets the generator list the
                                            // targets as they would stand if the card were played
                                            // now.
                                            var invocationData = new AbilityInvocationData(GameState, mGameSession.TimingEngine)
                                            {
                                                SourceCard = card,
                                                SourceAbility = playAbility,
                                            };
                                            var targetDef = instructionDefinition.TargetGenerators[0].Invoke(invocationData, null);
                                            // Only a definition needing exactly one target is
                                            // expanded, with each valid target offered as Card2.
                                            // With Min 0 or Max 2, for example, only the plain
                                            // entry below is offered.
                                            var canPlayWithOptionalTarget = targetDef.Min == 1
                                                && targetDef.Max == 1;
                                            if (canPlayWithOptionalTarget)
                                            {
                                                foreach (var validTarget in targetDef.ValidTargets)
                                                {
                                                    AddAvailableAction(PlayerActionType.PlayEventOrOp, card, validTarget);
                                                }
                                            }
                                        }
                                    }
                                    // The untargeted entry is added even after targeted entries,
                                    // so the client always has a plain play option for cards
                                    // without a host requirement.
                                    AddAvailableAction(PlayerActionType.PlayEventOrOp, card); // null host is ok since it has no valid host targets
                                }
                            }
                        }
                    }
                }

                // for each card in client state 
                foreach (var card in GameState.AllCardInstances)
                {
                    // only abilities that cost clicks
                    foreach (var ability in card.GetFinalPaidAbilities())
                    {
                        // Click waits offer only abilities that cost at least one click and are
                        // active in the current timing. Zero-click abilities are handled by the
                        // timing-window block further down.
                        if (ability.ActivationCost.Clicks > 0 && mGameSession.TimingEngine.IsAbilityActive(card, ability))
                        {
                            if (CanActivateAbility(decidingPlayer, card, ability))
                            {
                                var a = new AvailableAction
                                {
                                    Type = PlayerActionType.Activate,
                                    Card1 = card,
                                    Ability = ability
                                };
                                AddAvailableAction(a);
                            }
                        }
                    }
                }

            }


            if (ws.Reason == WaitReason.Click && decidingPlayer == PlayerSide.Corporation)
            {

                // corp may add speed lock, or anything that prevents advancing 
                var canAdvance = !GameState.GetStateEffects().Any(x => !x.CanClickToAdvance());
                var tagged = GameState.IsRunnerTagged();
                // for each card that is advanceable 
                //      check if it can be advanced (cost to advance , and being in valid state to advance)
                foreach (var card in GameState.AllCardInstances)
                {
                    // A card can be advanced when it is corp-installed and advanceable and no
                    // effect blocks it. Its fixed Costs.ADVANCE must also be affordable.
                    if (card.Zone == CardInstanceZoneType.CorpInstalled && card.GetFinalCanBeAdvanced() && canAdvance)
                    {
                        var cost = Costs.ADVANCE;
                        if (GameState.CanPayCosts(card, cost, SpendingType.Advance, decidingPlayer))
                        {
                            AddAvailableAction(PlayerActionType.Advance, card);
                        }
                    }

                    // Tag-trash is offered for each runner resource in the rig while the runner is
                    // tagged. The cost is checked with no source card, under the TrashRunner
                    // spending type.
                    if (tagged && card.Zone == CardInstanceZoneType.Rig && card.Info.Type == CardType.Resource)
                    {
                        var cost = GameState.GetFinalTagTrashCost(card);
                        if (GameState.CanPayCosts(null, cost, SpendingType.TrashRunner, decidingPlayer))
                        {
                            AddAvailableAction(PlayerActionType.TagTrash, card);
                        }
                    }
                }

                var clicksLeft = GameState.GetRemainingClicks(PlayerSide.Corporation);
                // Purge needs at least three remaining corp clicks. With two left, for example, it
                // is not offered.
                if (clicksLeft >= 3)
                {
                    AddAvailableAction(PlayerActionType.Purge);
                }
                // A Click wait for the corporation implies at least one click remains. Every HQ
                // card is then run through the install generator across all servers.
                Asserts.True(mGameSession.GameState.GetRemainingClicks(PlayerSide.Corporation) > 0);
                foreach (var card in mGameSession.GameState.HQ.Hand)
                {
                    foreach (var x in GetLegalCorpInstallActions(mGameSession.GameState, card, decidingPlayer))
                        AddAvailableAction(x);
                }
            }


            if (ws.Reason == WaitReason.Click && decidingPlayer == PlayerSide.Runner)
            {
                // check server runnable 
                foreach (var server in GameState.Servers)
                {
                    // A run to a server is offered only when every state effect permits it and the
                    // run cost for that particular server can be paid.
                    var allEffectsAllowRunToServer = GameState.GetStateEffects().All(e => e.CanRun(server));

                    // and can pay for run 
                    var runCosts = GameState.GetActionCosts(new AvailableAction { Type = PlayerActionType.Run, Server = server }
                    , SpendingType.Run);
                    var canPayForRun = GameState.CanPayCosts(null, runCosts, SpendingType.Run, decidingPlayer);
                    if (allEffectsAllowRunToServer && canPayForRun)
                    {
                        AddAvailableAction(PlayerActionType.Run, server);
                    }

                }

                var shakeTagCosts = GameState.GetShakeTagCosts();
                var canPayForShakeTag = GameState.CanPayCosts(null, shakeTagCosts, SpendingType.RemoveTag, decidingPlayer);
                // Shedding a tag needs at least one tag and an affordable cost from
                // GetShakeTagCosts.
                if (GameState.Tags > 0 && canPayForShakeTag)
                {
                    AddAvailableAction(PlayerActionType.ShakeTag);
                }


                // for each card in grip check if it is installable (cost to install, host)
                foreach (var card in mGameSession.GameState.GetGripForPlayOrInstall())
                {
                    // Hardware, programs and resources are the only types installed from this
                    // loop. Other grip cards are ignored here.
                    var cardIsInstallable = card.Info.Type == CardType.Hardware || card.Info.Type == CardType.Program
                    || card.Info.Type == CardType.Resource;
                    Asserts.True(mGameSession.GameState.GetRemainingClicks(PlayerSide.Runner) > 0);
                    // This base cost has no host and is reused for every host whose cost modifier
                    // is zero, and for the unhosted install.
                    var cost = GameState.GetActionCosts(new AvailableAction { Type = PlayerActionType.InstallRunner, Card1 = card }, SpendingType.Install);
                    var canPayForInstall = GameState.CanPayCosts(card, cost, SpendingType.Install, decidingPlayer);
                    if (card.CanPlay() && cardIsInstallable)
                    {
                        foreach (CardInstance ci in GameState.AllCardInstances)
                        {
                            if (ci.IsInPlayArea() && mGameSession.GameState.IsValidHostedInstall(card, ci))
                            {
                                // A host with a non-zero modifier gets its own cost check, and its
                                // action carries that CreditCostModifier. If the host reports 2,
                                // for example, the action is priced with modifier 2 and is offered
                                // only if that modified cost can be paid.
                                var hostedInstallCostModifier = ci.CardRules.GetHostedInstallCostModifier(card);
                                if (hostedInstallCostModifier == 0)
                                {
                                    if (canPayForInstall)
                                        AddAvailableAction(PlayerActionType.InstallRunner, card, ci);
                                }
                                else
                                {
                                    // recalculate what the cost would be if the card went to ci host
                                    var avail = new AvailableAction {Type = PlayerActionType.InstallRunner, Card1 = card, CreditCostModifier = hostedInstallCostModifier};
                                    var modifiedHostCost = GameState.GetActionCosts(avail, SpendingType.Install, false);
                                    var canPayForModifiedHostInstall = GameState.CanPayCosts(card, modifiedHostCost, SpendingType.Install, decidingPlayer);
                                    if (canPayForModifiedHostInstall)
                                    {
                                        // Card2 is attached only after the check passes, so the
                                        // recomputed cost above is taken without a host set on the
                                        // action.
                                        avail.Card2 = ci;
                                        AddAvailableAction(avail);
                                    }
                                }
                            }
                        }
                        // Cards that need a host never get an unhosted install. Every other card
                        // gets one when the base cost is affordable.
                        if (canPayForInstall && !card.CardRules.RequiresHost)
                        {
                            AddAvailableAction(PlayerActionType.InstallRunner, card); // null host is ok since it has no valid host targets
                        }
                    }
                }
            }

            if (ws.Reason == WaitReason.Click)
            {
                // Wish is added on every click wait for either side, with no further check.
                AddAvailableAction(PlayerActionType.Wish);
            }

            // In convenient mode, the zero-click paid abilities, auto-break offers and rez or
            // score offers from the timing-window blocks are also made during click waits.
            bool apInConvenienceMode = mGameSession.ConvenientMode && ws.Reason == WaitReason.Click;
            if (ws.Reason == WaitReason.TimingWindow)
            {
                // The bracketed prompt text prefers the encounter state, then the run state, then
                // the turn state. The most specific active phase is the one shown.
                string additionalStateText = mGameSession.GameState.TurnState.GetPlayerFacingName();
                if (mGameSession.GameState.RunState != RunState.None)
                    additionalStateText = mGameSession.GameState.RunState.GetPlayerFacingName();
                if (mGameSession.GameState.EncounterState != EncounterState.None)
                    additionalStateText = mGameSession.GameState.EncounterState.GetPlayerFacingName();
                mGameSession.GameState.Prompt = $"Activate paid abilities\n({additionalStateText})";
                mGameSession.GameState.OpponentPrompt = $"Waiting for opponent... \n({additionalStateText})";


                // Passing priority is always available in a timing window.
                AddAvailableAction(PlayerActionType.PassPriority);
                if (mGameSession.GameState.EncounteredIce != null && mGameSession.GameState.EncounterState == EncounterState.EncounteredIcePaidAbility)
                {
                    // Each false entry in the broken-subroutine list counts as a subroutine that
                    // will fire. With none unbroken, PassInformation is left unchanged.
                    var subsWillFire = mGameSession.TimingEngine.GetBrokenSubroutines().Where(x => !x).Count();
                    if (subsWillFire == 1)
                        mGameSession.GameState.PassInformation = $"1 subroutine will fire";
                    else if (subsWillFire > 1)
                        mGameSession.GameState.PassInformation = $"{subsWillFire} subroutines will fire";
                }
            }


            if (ws.Reason == WaitReason.TimingWindow || apInConvenienceMode)
            {
                foreach (var card in GameState.AllCardInstances)
                {
                    // only allow for the player who is deciding
                    if (decidingPlayer == PlayerSide.Runner && card.IsActive)
                    {
                        // Auto-break offers are built only when the runner is deciding and the
                        // card is active.
                        AddAutobreakActions(card);
                    }
                    // for each ability on cards that are active
                    var paidAbilities = card.GetFinalPaidAbilities();
                    foreach (Ability ability in paidAbilities)
                    {
                        // An ability is offered when it costs no clicks, is active in this window,
                        // is not an access ability and passes CanActivateAbility. The single &
                        // still evaluates both operands, but the result matches &&.
                        var costsNoClicks = ability.ActivationCost.Clicks == 0;
                        var abilityInWindow = mGameSession.TimingEngine.IsAbilityActive(card, ability);
                        var legalTiming = false;
                        if (costsNoClicks & abilityInWindow && !ability.IsAccessAbility)
                        {
                            legalTiming = CanActivateAbility(decidingPlayer, card, ability);
                        }
                        bool suggested = false;
                        // Every legal ability starts out as suggested. A pump ability is then
                        // rechecked against the card's only icebreaking ability, if it has exactly
                        // one.
                        if (legalTiming)
                        {
                            suggested = true;
                            if (ability.Tags.Contains(AbilityTag.Pump))
                            {
                                var icebreakAbilities = card.GetFinalPaidAbilities().Where(ia => ia.Tags.Contains(AbilityTag.Icebreaking));
                                if (icebreakAbilities.Count() == 1)
                                {
                                    var icebreakAbility = icebreakAbilities.First();
                                    var iba = new AbilityInvocationData(mGameSession.GameState, mGameSession.TimingEngine)
                                    {
                                        SourceCard = card,
                                        SourceAbility = icebreakAbility,
                                    };
                                    var halfAssedNCIGSConditions = icebreakAbility.MeetsHalfAssedNCIGSConditions(iba);
                                    var fullyMeetsConditions = icebreakAbility.MeetsAbilityConditions(iba);
                                    var nonInterfaceConditions = icebreakAbility.MeetsAbilityConditionsWithIgnoreFlags(iba, AbilityConditionFlags.Interface);
                                    var icebreakCost = mGameSession.GameState.GetModifiedCostForPaidAbility(icebreakAbility, card);
                                    // A pump is suggested when the breaker is clickless, not an
                                    // access ability and affordable, and its controller is the
                                    // decider. The breaker must also fail its full conditions
                                    // while passing them with interface conditions ignored. If the
                                    // card has zero or several breaking abilities, the pump stays
                                    // suggested.
                                    suggested = icebreakCost.Clicks == 0 && !icebreakAbility.IsAccessAbility && halfAssedNCIGSConditions && GameState.CanPayCosts(card, icebreakCost, SpendingType.Use, decidingPlayer, icebreakAbility)
                                    && ability.Controller == decidingPlayer 
                                     && !fullyMeetsConditions  // We know the icebreaker will fire unless the user triggers a diamond breaker
                                     && nonInterfaceConditions;
                                }
                            }
                        }
                                                                   
                        if (legalTiming)
                        {
                            var a = new AvailableAction
                            {
                                Type = PlayerActionType.Activate,
                                Card1 = card,
                                Ability = ability,
                                Suggested = suggested
                            };
                            AddAvailableAction(a);
                        }
                    }
                }
            }

            if ((ws.Reason == WaitReason.TimingWindow || apInConvenienceMode) && decidingPlayer == PlayerSide.Corporation)
            {
                // for each card in client state 
                var approachedIce = mGameSession.TimingEngine.GetApproachedIce();
                var allowNonIceRezAtThisTime = mGameSession.TimingEngine.CurrentWindowAllowsNonIceRez();
                // Scoring is offered only in the corp action turn state, the corp action-phase
                // window or the pre-turn-begins window.
                var inMainTurnAndWindow = GameState.TurnState == TurnState.CorpAction || GameState.TurnState == TurnState.CorpActionPhaseTimingWindow || GameState.TurnState == TurnState.CorpPreTurnBeginsWindow;
                var activeEffects = GameState.GetStateEffects();
                foreach (var card in GameState.AllCardInstances)
                {
                    // Only corp-installed cards that are still unrezzed are considered for rez
                    // offers.
                    var isUnRezInstalledCorpCard = card.Zone == CardInstanceZoneType.CorpInstalled && card.CardState == CardState.Unrezzed;
                    // check if card is unrezzed card
                    if (isUnRezInstalledCorpCard)
                    {
                        var rezCost = GameState.GetActionCosts(new AvailableAction
                        { Type = PlayerActionType.Rez, Card1 = card }, SpendingType.Rez);
                        var canPayForRez = GameState.CanPayCosts(card, rezCost, SpendingType.Rez, decidingPlayer);
                        if (canPayForRez)
                        {

                            var anyEffectAllowsRez = activeEffects.Any(e => e.AllowRez(card));
                            var isAssetOrUpgrade = card.Info.Type == CardType.Asset
                                                || card.Info.Type == CardType.Upgrade;
                            var isApproachedIce = card == approachedIce;
                            // Assets and upgrades can be rezzed when the window allows non-ice
                            // rez. Approached ice can always be considered. Any other card needs
                            // an effect that explicitly allows the rez, and any prohibiting effect
                            // then vetoes all of them.
                            if ((isAssetOrUpgrade && allowNonIceRezAtThisTime)
                            || isApproachedIce
                            || (anyEffectAllowsRez)
                            )
                            {
                                var noneProhibit = !activeEffects.Any(e => e.ProhibitRez(card));
                                if (noneProhibit)
                                {
                                    bool confirmNoRezBeforeStartOfTurn = false;
                                    // The confirmation flag is set only in the pre-turn-begins
                                    // window. It comes from the card's custom function or from its
                                    // static flag.
                                    if (GameState.TurnState == TurnState.CorpPreTurnBeginsWindow)
                                    {
                                        confirmNoRezBeforeStartOfTurn = (card.CardRules.CustomConfirmNoRezBeforeStartOfTurnFunc != null
                                            && card.CardRules.CustomConfirmNoRezBeforeStartOfTurnFunc.Invoke(card))
                                            || card.CardRules.ConfirmNoRezBeforeStartOfTurn;

                                    }
                                    var a = new AvailableAction
                                    {
                                        Type = PlayerActionType.Rez,
                                        Card1 = card,
                                        ConfirmNoRezBeforeStartOfTurn = confirmNoRezBeforeStartOfTurn,
                                    };
                                    AddAvailableAction(a);
                                }
                            }
                        }
                    }
                    if (inMainTurnAndWindow)
                    {
                        if (card.Info.Type == CardType.Agenda && card.Zone == CardInstanceZoneType.CorpInstalled)
                        {
                            var noneProhibit = !activeEffects.Any(e => e.ProhibitScore(card));
                            var cost = GameState.GetActionCosts(new AvailableAction
                            { Type = PlayerActionType.Score, Card1 = card }, SpendingType.Score);
                            var canPayForScore = GameState.CanPayCosts(card, cost, SpendingType.Score, decidingPlayer);
                            // An agenda qualifies when it is corp-installed, no effect prohibits
                            // scoring, the score cost is affordable and its tokens at least equal
                            // its final advancement cost. An agenda costing 3 with 3 tokens
                            // qualifies, while one with 2 tokens does not.
                            if (noneProhibit && canPayForScore && card.AdvancementTokens >= card.GetFinalAdvancementCost())
                            {
                                AddAvailableAction(PlayerActionType.Score, card);
                            }
                        }
                    }


                }
            }


            // Determine prevention interrupts
            if (ws.Reason == WaitReason.PreventionWindow)
            {
                mGameSession.GameState.Prompt = $"Activate interrupts";
                mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n(Activate interrupts)";
                // for each card in client state 
                foreach (var card in GameState.AllCardInstances)
                {

                    // Interrupt abilities are offered in a prevention window when they are active
                    // and relevant to the imminent effects. They must also meet all conditions,
                    // face no prohibiting effect, belong to the decider and be affordable for
                    // their controller.
                    foreach (var pa in card.CardRules.GetPaidInterruptAbilities())
                    {
                        if (mGameSession.TimingEngine.IsAbilityActive(card, pa))
                        {
                            var iba = new AbilityInvocationData(mGameSession.GameState, mGameSession.TimingEngine)
                            {
                                SourceCard = card,
                                SourceAbility = pa,
                            };
                            var relevant = pa.AbilityRelevanceFunc.Invoke(iba, mGameSession.TimingEngine.GetImminentEffects());
                            var fullyMeetsConditions = pa.MeetsAbilityConditions(iba);
                            var anyEffectProhibitsActivation = mGameSession.GameState.GetStateEffects().Any(e => e.IsAbilityActivationProhibited(ws.Player, card, pa));
                            var cost = mGameSession.GameState.GetModifiedCostForPaidAbility(pa, card);
                            if (pa.IsInterrupt && relevant && fullyMeetsConditions && !anyEffectProhibitsActivation)
                            {
                                if (GameState.CanPayCosts(card, GameState.GetActionCosts(new AvailableAction
                                {
                                    Type = PlayerActionType.Activate,
                                    Card1 = card,
                                    Ability = pa,
                                }, SpendingType.Use), SpendingType.Use, pa.Controller, pa) && pa.Controller == decidingPlayer)
                                {
                                    var a = new AvailableAction
                                    {
                                        Type = PlayerActionType.Activate,
                                        Card1 = card,
                                        Ability = pa,
                                    };
                                    AddAvailableAction(a);
                                }
                            }
                        }
                    }
                }

                // Only prevention triggers controlled by the deciding player are listed as
                // SelectTrigger actions.
                var prevTriggersActions = mGameSession.TimingEngine.GetPreventionTriggerInstances().Where(ti => ti.Controller == decidingPlayer).ToList();
                var canPass = true;
                var optionalCount = 0;
                foreach (var triggerInstance in prevTriggersActions)
                {
                    var relevant = triggerInstance.Ability.AbilityRelevanceFunc.Invoke(
                        triggerInstance.Data,
                        mGameSession.TimingEngine.GetImminentEffects());
                    var fullyMeetsConditions = triggerInstance.Ability.MeetsAbilityConditions(triggerInstance.Data);
                    var halfAssedConditions = triggerInstance.Ability.MeetsHalfAssedNCIGSConditions(triggerInstance.Data);
                    var nestedCostSatisfiable = true;

                    // Only the first instruction's nested cost is checked. Single() throws unless
                    // that cost has exactly one option.
                    var instructionDefinition = triggerInstance.Ability.Instructions[0];
                    if (instructionDefinition.NestedCost != null)
                    {
                        var nestedCost = instructionDefinition.NestedCost.NestedCostGenerator(triggerInstance.Data);
                        nestedCostSatisfiable = triggerInstance.Data.GameState.CanPayCosts(
                            triggerInstance.Data.SourceCard,
                            nestedCost.CostOptions.Single(),
                            nestedCost.SpendingType,
                            nestedCost.Side,
                            triggerInstance.Ability,
                            triggerInstance.Data);
                    }
                    if (relevant && fullyMeetsConditions && nestedCostSatisfiable)
                    {
                        // Any relevant mandatory trigger removes the pass option. Optional
                        // triggers are counted so the pass text can say how many will be declined,
                        // and triggers that are not relevant are not counted.
                        if (!triggerInstance.Optional)
                        {

                            canPass = false;
                        }
                        else optionalCount++;
                        var a = new AvailableAction
                        {
                            Type = PlayerActionType.SelectTrigger,
                            Card1 = triggerInstance.Data.SourceCard,
                            PendingTrigger = triggerInstance
                        };
                        AddAvailableAction(a);
                    }
                }

                // When passing is allowed, the pass action is added. Declining one optional
                // trigger and declining two or more get different wording, and declining none adds
                // no text.
                if (canPass)
                {
                    AddAvailableAction(new AvailableAction
                    {
                        Type = PlayerActionType.PassPrevention,
                    });
                    if (optionalCount == 1)
                        mGameSession.GameState.PassInformation = $"You will decline 1 optional trigger";
                    else if (optionalCount > 1)
                        mGameSession.GameState.PassInformation = $"You will decline {optionalCount} optional triggers";
                }
                
            }


            // Access choice runs only for the player GetPlayerThatCanChooseAccess names. The
            // request lists the access types plus the ids of the root and archive candidates of
            // the current breach.
            if (decidingPlayer == GameState.GetPlayerThatCanChooseAccess() && ws.Reason == WaitReason.ChooseAccess)
            {
                // Get a list of candidate cards
                var currentBreach = mGameSession.TimingEngine.GetCurrentBreachOrAssert();
                var container = currentBreach.Server;
                var accessOptions = currentBreach.GetAccessOptions(mGameSession.GameState);

                SetDecisionRequest(new ChooseNextAccessRequest
                {
                    AccessedServerId = container.InstanceID,
                    AvailableTypes = accessOptions.AccessTypes,
                    KnownCardIds = accessOptions.RootCandidates.Concat(accessOptions.ArchiveCandidates)
                    .Select(ci => ci.InstanceID)
                    .ToList()
                });

                var accessCountPrompt = "";
                // Access is supported only from R&D, HQ, Archives or a remote server. Any other
                // container throws after the request has already been set.
                if (!(container is RnD) && !(container is HQ) && !(container is Archives) && !(container is RemoteServer))
                {
                    throw new Exception("How?");
                }
                mGameSession.GameState.Prompt = $"Choose next cards to access\n({accessCountPrompt})";
                mGameSession.GameState.OpponentPrompt = "Waiting for runner to choose next access...";
            }

            // The accessed card is read before the check, and every access action below uses it as
            // both source and cost target.
            var accessedCard = GameState.AccessedCard;
            if (ws.Reason == WaitReason.AccessAction)
            {
                mGameSession.GameState.Prompt = $"Choose what to do with accessed card: {GameState.AccessedCard.Info.Title}";
                mGameSession.GameState.OpponentPrompt = "Waiting for runner to take access action...";
                // Steal and trash each need to be both permitted and affordable, each priced with
                // its own spending type.
                var canSteal = CanStealAccessedCard(accessedCard);
                var stealCost = GameState.GetActionCosts(
                    new AvailableAction
                    {
                        Type = PlayerActionType.StealAccessedCard,
                        Card1 = accessedCard
                    },
                    SpendingType.Steal);
                var canAffordSteal = GameState.CanPayCosts(accessedCard, stealCost,
                 SpendingType.Steal, decidingPlayer);

                var trashCost = GameState.GetActionCosts(
                    new AvailableAction
                    {
                        Type = PlayerActionType.BasicAccessTrash,
                        Card1 = accessedCard
                    },
                    SpendingType.TrashCorp);
                var canTrash = CanTrashAccessedCard(accessedCard);
                var canAffordTrash = GameState.CanPayCosts(accessedCard, trashCost,
                 SpendingType.TrashCorp, decidingPlayer);
                var showStealAccessed = canSteal && canAffordSteal;
                var showTrashAccessed = canTrash && canAffordTrash;
                // Return is hidden only when the card is an agenda with no steal cost and steal or
                // trash is also shown. A free agenda that can be stolen offers only Steal. An
                // agenda with a steal cost offers Steal and Return, and a card that can be neither
                // stolen nor trashed offers Return alone.
                var canOnlyReturn = accessedCard.Info.Type == CardType.Agenda && stealCost.IsNone();
                var showReturnAccessed = !(showStealAccessed || showTrashAccessed) || !canOnlyReturn;

                if (showStealAccessed)
                    AddAvailableAction(PlayerActionType.StealAccessedCard);
                if (showTrashAccessed)
                    AddAvailableAction(PlayerActionType.BasicAccessTrash);
                if (showReturnAccessed)
                    AddAvailableAction(PlayerActionType.ReturnAccessedCard);
                
                // Access abilities on active cards are added beside the basic access choices when
                // CanActivateAbility allows them for the decider.
                foreach (var card in GameState.ActiveCardInstances)
                {
                    var paidAbilities = card.GetFinalPaidAbilities();
                    foreach (Ability ability in paidAbilities)
                    {
                        // only allow for the player who is currently allowed to respond
                        if (ability.IsAccessAbility && CanActivateAbility(decidingPlayer, card, ability))
                        {
                            var a = new AvailableAction
                            {
                                Type = PlayerActionType.Activate,
                                Card1 = card,
                                Ability = ability
                            };
                            AddAvailableAction(a);
                        }
                    }
                }
            }

            // Discard
            if (ws.Reason == WaitReason.Discard)
            {
                // Each discard request takes exactly one card. The corporation picks from HQ, and
                // the runner picks from the grip as filtered for reveal or trash.
                if (decidingPlayer == PlayerSide.Corporation)
                {
                    mGameSession.GameState.Prompt = $"Over hand limit. Discard";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for corp to discard...";
                    SetDecisionRequest(new ChooseCardsRequest
                    {
                        Reason = ChooseCardsRequestReason.EotDiscard,
                        OptionIds = GameState.HQ.Hand.Select(card => (int)card.InstanceID).ToList(),
                        MinToChoose = 1, MaxToChoose = 1
                    });
                    
                }
                else
                {
                    mGameSession.GameState.Prompt = $"Over hand limit. Discard";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for runner to discard...";
                    SetDecisionRequest(new ChooseCardsRequest
                    {
                        Reason = ChooseCardsRequestReason.EotDiscard,
                        OptionIds = GameState.GetGripForRevealOrTrash().Select(card => (int)card.InstanceID).ToList(),
                        MinToChoose = 1, MaxToChoose = 1
                    });
                }
            }

            if (ws.Reason == WaitReason.JackOut)
            {
                // The prompt names the next ice when more than one ice remains in the run, and the
                // server otherwise. In both cases the request says whether jacking out is
                // currently allowed.
                if (mGameSession.GameState.IceRemainingInRun > 1)
                {
                    mGameSession.GameState.Prompt = $"Jack out before approaching next piece of ice?";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for runner to jack out or continue...";
                }
                else
                {
                    mGameSession.GameState.Prompt = $"Jack out before approaching server?";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for runner to jack out or continue...";
                }
                SetDecisionRequest(new JackOutOrContinueDecisionRequest
                {
                    CanJackOut = CanJackOut(),
                });
            }

            // Trace
            
            switch (GameState.TraceState)
            {
                case TraceState.CorpDeclare:
                    mGameSession.GameState.Prompt = $"Boost trace (Strength: {GameState.TraceBaseStrength}, Link:{GameState.GetTotalBaseLink()})";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for corp to boost trace";
                    SetDecisionRequest(new NumericDecisionRequest
                    {
                        Minimum = 0,
                        Maximum = GameState.GetTotalCreditsForExpenditure(decidingPlayer, SpendingType.Trace),
                        MaxRunnerLinkIfTracing = GameState.GetTotalBaseLink() + GameState.GetTotalCreditsForExpenditure(PlayerSide.Runner, SpendingType.Trace)
                    });
                    break;
                case TraceState.CorpPay:
                    // The corp credit-source request charges exactly the boost declared in the
                    // previous step.
                    var corpSources = mGameSession.GameState.GetLegalCreditSources(PlayerSide.Corporation, SpendingType.Trace);
                    var corpCreditDecision = new SelectCreditSourcesRequest
                    {
                        AmountToPay = GameState.TraceCorpBoost,
                        DecidingPlayer = PlayerSide.Corporation,
                        LegalSources = corpSources
                    };
                    mGameSession.GameState.Prompt = $"Pay {GameState.TraceCorpBoost} for trace boost";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for corp to pay for trace boost";
                    SetDecisionRequest(corpCreditDecision);
                    break;
                case TraceState.RunnerDeclare:
                    // The runner's prompt shows strength as base strength plus the corporation's
                    // declared boost.
                    mGameSession.GameState.Prompt = $"Boost Link (Strength: {GameState.TraceBaseStrength + GameState.TraceCorpBoost}, Link:{GameState.GetTotalBaseLink()})";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for runner to boost link";
                    SetDecisionRequest(new NumericDecisionRequest
                    {
                        Minimum = 0,
                        Maximum = GameState.GetTotalCreditsForExpenditure(decidingPlayer, SpendingType.Trace),
                    });
                    break;
                case TraceState.RunnerPay:
                    var runnerSources = mGameSession.GameState.GetLegalCreditSources(PlayerSide.Runner, SpendingType.Trace);
                    var runnerCreditDecision = new SelectCreditSourcesRequest
                    {
                        AmountToPay = GameState.TraceRunnerBoost,
                        DecidingPlayer = PlayerSide.Runner,
                        LegalSources = runnerSources
                    };
                    mGameSession.GameState.Prompt = $"Pay {GameState.TraceRunnerBoost} for link boost";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for runner to pay for link boost";
                    SetDecisionRequest(runnerCreditDecision);
                    break;
            }
            switch (GameState.PsiState)
            {
                case PsiState.CorpDeclare:
                    mGameSession.GameState.Prompt = "Choose amount of secret credits";
                    mGameSession.GameState.OpponentPrompt = "Waiting for corp to choose credits (will not be revealed)";
                    // The secret bid is capped at two credits and at what the corporation can
                    // spend on psi. A player with 1 spendable credit gets a maximum of 1.
                    var maxCorpCredits = System.Math.Min(GameState.GetTotalCreditsForExpenditure(PlayerSide.Corporation, SpendingType.Psi), 2);
                    SetDecisionRequest(new NumericDecisionRequest
                    {
                        Minimum = 0,
                        Maximum = maxCorpCredits
                    });
                    break;
                case PsiState.RunnerDeclare:
                    mGameSession.GameState.Prompt = "Choose amount of secret credits";
                    mGameSession.GameState.OpponentPrompt = "Waiting for runner to choose credits";
                    var maxRunnerCredits = System.Math.Min(GameState.GetTotalCreditsForExpenditure(PlayerSide.Runner, SpendingType.Psi), 2);
                    SetDecisionRequest(new NumericDecisionRequest
                    {
                        Minimum = 0,
                        Maximum = maxRunnerCredits
                    });
                    break;
                case PsiState.CorpPay:
                case PsiState.RunnerPay:
                   // Both psi pay states charge the deciding player the bid that player recorded.
                   var creditProposed = decidingPlayer == PlayerSide.Corporation ? GameState.CorpPsiBid : GameState.RunnerPsiBid;
                    var playerSources = mGameSession.GameState.GetLegalCreditSources(decidingPlayer, SpendingType.Psi);
                    var playerPsiRequest = new SelectCreditSourcesRequest
                    {
                        AmountToPay = creditProposed,
                        DecidingPlayer = decidingPlayer,
                        LegalSources = playerSources
                    };
                    SetDecisionRequest(playerPsiRequest);
                    break;
            }

            // Search requests depend only on SearchParams being set and allow picking zero or one
            // candidate. SearchPlayer is put in the request, though the final step rewrites
            // DecidingPlayer.
            if (mGameSession.GameState.SearchParams != null)
            {
                var candidates = mGameSession.TimingEngine.GetSearchCandidates();
                SetDecisionRequest(new ChooseCardsRequest
                {
                    Reason = ChooseCardsRequestReason.Search,
                    DecidingPlayer = mGameSession.GameState.SearchParams.SearchPlayer,
                    OptionIds = candidates.Select(c => (int)c.InstanceID).ToList(),
                    MinToChoose = 0,
                    MaxToChoose = 1
                });
            }

            if (ws.Reason == WaitReason.ReactionWindow)
            {
                var allTriggers = mGameSession.TimingEngine.GetActivatableReactionWindowInstances();
                // Max holds the number of mandatory triggers and min the number of optional ones.
                // These names are also used in the prompt text below.
                var max = allTriggers.Count(trigger => !trigger.Optional);
                var min = allTriggers.Count(trigger => trigger.Optional);
                // Passing is possible only when no mandatory trigger remains. For example, two
                // mandatory and one optional give no pass and the prompt "2 mandatory and 1
                // optional left".
                var addedPass = max == 0;
                foreach (var trigger in allTriggers)
                {
                    // assumed we can choose this
                    var a = new AvailableAction
                    {
                        Type = PlayerActionType.SelectTrigger,
                        Card1 = trigger.Data.SourceCard,
                        PendingTrigger = trigger,    
                        AutoTriggerStep = trigger.Ability.AutoTriggerStep,
                        IsMandatoryTrigger = !trigger.Optional,
                        IsAssumedTrigger = trigger.Ability.IsAssumedTrigger,
                    };
                    // Every activatable trigger is listed with its auto-trigger step, its
                    // mandatory flag and its assumed flag, so the client can order or auto-pick
                    // them.
                    AddAvailableAction(a);
                }
                if (addedPass)
                {
                    AddAvailableAction(new AvailableAction
                    {
                        Type = PlayerActionType.PassPriority,
                    });
                    // When a pass is added, at least one optional trigger must exist. Otherwise
                    // the assertion marks the state as impossible.
                    if (min == 1)
                        mGameSession.GameState.PassInformation = $"You will decline 1 optional trigger";
                    else if (min > 1)
                        mGameSession.GameState.PassInformation = $"You will decline {min} optional triggers";
                    else 
                        Asserts.Unreachable();
                }
                {
                    var additionalText = "";
                    if (max > 0 && min > 0)
                    {
                        additionalText = $"{max} mandatory and {min} optional left";
                    }
                    else if (max > 0)
                    {
                        additionalText = $"{max} mandatory left";
                    }
                    else if (min > 0)
                    {
                        additionalText = $"{min} optional left";
                    }
                    else
                    {
                        // A reaction window with no triggers at all is treated as unreachable.
                        Asserts.Unreachable();
                    }
                    mGameSession.GameState.Prompt = $"Choose trigger ({additionalText})";
                    mGameSession.GameState.OpponentPrompt = "waiting for opponent to choose triggers";
                }
            }

            if (ws.Reason == WaitReason.NestedCostDecision)
            {
                var executionContext = mGameSession.TimingEngine.GetTopExecutionContextOrNull();
                
                // The top execution context must be a NestedCostContext, and anything else hits
                // the assertion.
                if (executionContext.ContextStack.LastOrDefault() is NestedCostContext nestedCostContext)
                {
                    var request = new SelectSimpleOptionRequest
                    {
                        Options = new List<string>(),
                        EnabledOptions = new List<bool>(),
                        Minimum = 1,
                        Maximum = 1
                    };

                    // Each cost option becomes a "Pay:" entry that is enabled only when it can be
                    // paid. The always-enabled Decline entry comes last, so its index equals the
                    // number of cost options.
                    foreach (var option in nestedCostContext.CalculatedNestedCost.CostOptions)
                    {
                        var canPayForEffect = GameState.CanPayCosts(executionContext.AbilityActivation.Data.SourceCard,
                        option,
                        nestedCostContext.CalculatedNestedCost.SpendingType,
                        nestedCostContext.CalculatedNestedCost.Side,
                        executionContext.AbilityActivation.Ability,
                        executionContext.AbilityActivation.Data);
                        request.Options.Add("Pay: " + option.ToString());
                        request.EnabledOptions.Add(canPayForEffect);
                    }
                    request.Options.Add("Decline");
                    request.EnabledOptions.Add(true);
                    mGameSession.GameState.Prompt = $"Pay nested cost for {executionContext.AbilityActivation.Data.SourceCard.Info.Title} trigger?";
                    mGameSession.GameState.OpponentPrompt = "Waiting for opponent to pay nested cost or decline";

                    SetDecisionRequest(request);
                }
                else
                {
                    Asserts.Unreachable();
                }
            }

            // PickTargets
            if (ws.Reason == WaitReason.PickTargets)
            {
                var targetDef = mGameSession.TimingEngine.GetTargetDefinitionForCurrentInstruction();

                var request = new ChooseCardsRequest
                {
                    Reason = ChooseCardsRequestReason.ChooseTargets,
                    OptionIds = targetDef.ValidTargets.Select(ci => (int)ci.InstanceID).ToList(),
                    MinToChoose = targetDef.Min,
                    MaxToChoose = targetDef.Max,
                    AllowDuplicates = targetDef.AllowDuplicates,
                };
                if (!targetDef.AllowDuplicates)
                {
                    // Without duplicates, both bounds are clamped to the number of valid targets.
                    // Min 2 and Max 3 with a single valid target become 1 and 1, which keeps the
                    // assertion below true.
                    request.MaxToChoose = System.Math.Min(targetDef.Max, targetDef.ValidTargets.Count);
                    request.MinToChoose = System.Math.Min(targetDef.Min, targetDef.ValidTargets.Count);
                }
                Asserts.True(request.MinToChoose <= request.MaxToChoose);
                var sourceCard = mGameSession.TimingEngine.GetExecutingAbilityActivation().Data.SourceCard;
              
                mGameSession.GameState.Prompt = $"Pick Target for {sourceCard.Info.Title}";
                mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                SetDecisionRequest(request);
            }


            // EffectChoice (Options)
            if (ws.Reason == WaitReason.EffectChoice)
            {
                // A missing source card or missing info shows "???" in the prompt instead of
                // throwing.
                string sourceTitle = mGameSession.TimingEngine.GetExecutingAbilityActivation().Data.SourceCard?.Info?.Title ?? "???";
                var executionContext = mGameSession.TimingEngine.GetTopExecutionContextOrNull();

                // Option-selection nodes enable every option. Mode-selection nodes disable each
                // index already in UsedChoiceIndexes, so a mode used earlier in this resolution
                // cannot be picked again.
                if (executionContext.ContextStack.LastOrDefault() is OptionSelectionContext osc)
                {
                    var request = new SelectSimpleOptionRequest
                    {
                        DecidingPlayer = ws.Player,
                        Minimum = 1,
                        Maximum = 1,
                        Options = osc.Node.Options.Select(o => o.Text).ToList(),
                        EnabledOptions = osc.Node.Options.Select(o => true).ToList(),
                    };
                    mGameSession.GameState.Prompt = $"Choose option for {sourceTitle}";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                    SetDecisionRequest(request);
                }
                else if (executionContext.ContextStack.LastOrDefault() is ModeSelectionContext msc)
                {
                    var request = new SelectSimpleOptionRequest
                    {
                        DecidingPlayer = ws.Player,
                        Minimum = 1,
                        Maximum = 1,
                        Options = msc.Node.Modes.Select(o => o.Text).ToList(),
                        EnabledOptions = Enumerable.Range(0, msc.Node.Modes.Count).Select(i => !msc.UsedChoiceIndexes.Contains(i)).ToList()
                    };
                    mGameSession.GameState.Prompt = $"Choose mode for {sourceTitle}";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                    SetDecisionRequest(request);
                }
                else
                {
                    // Resolution Time Choice (Options)

                    var decision = mGameSession.TimingEngine.GetCurrentDecision();
                    mGameSession.GameState.Prompt = $"Make resolution time choice for {sourceTitle}";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                    SetDecisionRequest(decision);
                }
            }

            if (ws.Reason == WaitReason.RTA_NEW)
            {
                var sourceCard = mGameSession.TimingEngine.GetExecutingAbilityActivation().Data.SourceCard;
                var prompt = mGameSession.TimingEngine.GetResolutionTimeActionsPrompt();
                // A custom prompt from the timing engine takes the card title as a prefix. Without
                // one, a generic resolution-time text is used.
                if (prompt != null)
                {
                    mGameSession.GameState.Prompt = $"{sourceCard.Info.Title}: {prompt}";
                }
                else
                {
                    mGameSession.GameState.Prompt = $"Perform resolution-time actions from {sourceCard.Info.Title}";
                }
                mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                var availableResolutionTimeActions = mGameSession.TimingEngine.GetResolutionTimeActions();
                // Each resolution-time action is expanded through the same rules used for client
                // proposals. An action that expands to nothing adds nothing, and the final step
                // accepts that because resolution-time actions are present.
                foreach (var action in availableResolutionTimeActions)
                {
                    var legalFollowups = ProcessProposedActionInternal(decidingPlayer, action, GameState);
                    foreach (var a in legalFollowups)
                        AddAvailableAction(a);
                }
            }

            // install trash 
            if (ws.Reason == WaitReason.InstallTrash)
            {
                OfferTrashOnInstallActions();
            }

            // pay costs
            if (ws.Reason == WaitReason.CostChoice)
            {
                var ap = mGameSession.TimingEngine.GetActiveActionProcedure();

                var request = new SelectSimpleOptionRequest
                {
                    Options = ap.CostOptions.Select(c => c.ToString()).ToList(),
                    EnabledOptions = ap.CostOptions.Select(c => GameState
                        .CanPayCosts(ap.PendingAction?.Card1, c, SpendingType.None, decidingPlayer)).ToList(),
                    Minimum = 1,
                    Maximum = 1,
                };
                mGameSession.GameState.Prompt = $"Choose how to pay";
                mGameSession.GameState.OpponentPrompt = "Waiting for opponent to choose how to pay...";
                SetDecisionRequest(request);
            }

            if (ws.Reason == WaitReason.PayCosts || ws.Reason == WaitReason.PayNestedCost)
            {

                var ap = mGameSession.TimingEngine.GetActiveActionProcedure();
                var pa = ap?.PendingAction;
                // A corp install with a total discount and a negative InstallDiscountAmount first
                // asks how much discount to apply. The maximum is the smaller of the total
                // discount and the non-negative pending credits, so a discount of 3 against 2
                // pending credits allows 0 to 2.
                if (ws.Reason == WaitReason.PayCosts && pa != null && pa.Type == PlayerActionType.InstallCorp
                && pa.InstallRezTotalDiscount > 0 && pa.InstallDiscountAmount < 0) // InstallDiscountAmount is influenced by us legitimately paying the surcharge
                {
                    var maxDiscount = System.Math.Min(pa.InstallRezTotalDiscount, System.Math.Max(0, mGameSession.TimingEngine.PendingCosts.Credits));
                    var request = new NumericDecisionRequest
                    {
                        DecidingPlayer = decidingPlayer,
                        Minimum = 0,
                        Maximum = maxDiscount,
                        PreferCounterUi = true,
                    };
                    mGameSession.GameState.Prompt = $"Choose install discount amount (total discount: {pa.InstallRezTotalDiscount})";
                    mGameSession.GameState.OpponentPrompt = "Waiting for opponent to choose install discount...";
                    SetDecisionRequest(request);
                    // Returns at once so no X-cost or payment request is attempted. DecidingPlayer
                    // was already set in the initializer.
                    return mCurrentRequest;
                }
                else
                {
                    // the pending costs may specify 'x' indicating any value 
                    var xCosts = new List<int>();
                    var illegalXCosts = new List<int>();
                    if (mGameSession.TimingEngine.PendingCosts.XCredits != null)
                    {
                        Costs.EffectCostContext ctx = null;
                        // X can range from 0 up to the spendable credits left after the fixed
                        // credit cost. With 5 spendable and 2 fixed, X is tried from 0 to 3. A
                        // negative range runs no iterations.
                        var amountToPay = mGameSession.GameState.GetTotalCreditsForExpenditure(ws.Player, SpendingType.None) - mGameSession.TimingEngine.PendingCosts.Credits;
                        // A context for testing X exists only for a pending event or operation, or
                        // for a nested cost during an executing ability. Without one, every X in
                        // range passes.
                        if (ap != null && ap.PendingAction?.Type == PlayerActionType.PlayEventOrOp)
                        {
                            var sourceCard = ap.PendingAction.Card1;
                            var invocationData = new AbilityInvocationData(GameState, mGameSession.TimingEngine)
                            {
                                SourceCard = sourceCard,
                            };
                            ctx = mGameSession.TimingEngine.CreateEffectCostContextForPendingActionOrAbilityInProgress(invocationData);
                        }
                        else if (ws.Reason == WaitReason.PayNestedCost && mGameSession.TimingEngine.GetExecutingAbilityActivation() != null)
                        {
                            ctx = mGameSession.TimingEngine.CreateEffectCostContextForPendingActionOrAbilityInProgress(mGameSession.TimingEngine.GetExecutingAbilityActivation().Data);
                        }

                        for (var x = 0; x <= amountToPay; ++x)
                        {
                            var passes = true;
                            if (ctx != null)
                            {
                                var xCostContext = new Costs.XCostContext(
                                        mGameSession,
                                        ctx.SourceCard,
                                        ctx.SourceAbility,
                                        ctx.AbilityInvocationData,
                                        x);
                                passes = mGameSession.TimingEngine.PendingCosts.XCredits(xCostContext);
                            }

                            if (passes)
                            {
                                xCosts.Add(x);
                            }
                            else
                            {
                                illegalXCosts.Add(x);
                            }
                        }
                    }

                    // The request spans the first to the last legal X and lists the failing values
                    // in between as exclusions. When XCredits is null or nothing passes, the
                    // normal payment offers are built instead.
                    if (xCosts.Count > 0)
                    {
                        var request = new NumericDecisionRequest
                        {
                            DecidingPlayer = decidingPlayer,
                            Minimum = xCosts.First(),
                            Maximum = xCosts.Last(),
                            Exclusions = illegalXCosts
                        };
                        mGameSession.GameState.Prompt = $"Pick a value for X";
                        mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                        SetDecisionRequest(request);
                    }
                    else
                    {
                        OfferPayCostsActions(ws);
                    }
                }
            }


            // Whatever request was built gets its DecidingPlayer overwritten with the wait state's
            // player. No request at all is tolerated only while resolution-time actions exist.
            if (mCurrentRequest != null)
            {
                mCurrentRequest.DecidingPlayer = decidingPlayer;
            }
            else if (mGameSession.TimingEngine.GetResolutionTimeActions() == null)
            {
                throw new Exception("Found no legal actions");
            }

            return mCurrentRequest;
        }

        /// <summary>
        /// Builds access-count text from root and non-root counts. Two root cards and one from a
        /// server named HQ give "2 from root and 1 from HQ left". A single non-zero count is shown
        /// alone without "left", and both counts at zero throw.
        /// </summary>
        private string GetAccessCountPrompt(int rootCount, int nonRootCount, string serverName)
        {
            var root = $"{rootCount} from root";
            var nonRoot = $"{nonRootCount} from {serverName}";
            if(rootCount > 0 && nonRootCount > 0)
            {
                return $"{root} and {nonRoot} left";
            }
            else if(rootCount > 0)
            {
                return $"{root}";
            }
            else if(nonRootCount > 0)
            {
                return $"{nonRoot}";
            }
            else
            {
                throw new Exception("How?");
            }
        }

        /// <summary>
        /// Picks the payment request for the pending action or pending access action. Most types
        /// ask for credit sources only when credits are owed, and otherwise move on to the first
        /// effect cost's card choice. ICE installs, tag removal, advance and run always ask for
        /// credit sources, even for zero.
        /// </summary>
        private void OfferPayCostsActions(WaitState ws)
        {
            var ap = mGameSession.TimingEngine.GetActiveActionProcedure();
            var pa = ap?.PendingAction;
            var pac = ap?.PendingAccessAction;

            if (pa != null)
            {
                var costs = mGameSession.TimingEngine.PendingCosts;
                // ICE installs pay the pending credits from sources the corporation may use to
                // install this card.
                if (pa.Type == PlayerActionType.InstallCorp && pa.Card1.Info.Type == CardType.ICE)
                {
                    var amountToPay = costs.Credits;
                    var legalSources = mGameSession.GameState.GetLegalCreditSources(
                        PlayerSide.Corporation, SpendingType.Install, pa.Card1);
                    var request = new SelectCreditSourcesRequest
                    {
                        AmountToPay = amountToPay,
                        LegalSources = legalSources
                    };
                    mGameSession.GameState.Prompt = $"Pay for ice install";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                    SetDecisionRequest(request);

                }
                else if (pa.Type == PlayerActionType.InstallCorp && pa.Card1.Info.Type != CardType.ICE)
                {
                    // Non-ICE corp installs always get a credit-source request with AmountToPay
                    // set to 0.
                    var amountToPay = 0;
                    var legalSources = mGameSession.GameState.GetLegalCreditSources(
                        PlayerSide.Corporation, SpendingType.Install, pa.Card1);
                    var request = new SelectCreditSourcesRequest
                    {
                        AmountToPay = amountToPay,
                        LegalSources = legalSources
                    };
                    mGameSession.GameState.Prompt = $"Pay for card install";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                    SetDecisionRequest(request);
                }
                else if (pa.Type == PlayerActionType.InstallRunner && pa.Card1.Info.Side == PlayerSide.Runner)
                {
                    var amountToPay = costs.Credits;
                    if(amountToPay > 0)
                    {
                        var legalSources = mGameSession.GameState.GetLegalCreditSources(
                            PlayerSide.Runner, SpendingType.Install, pa.Card1);
                        var request = new SelectCreditSourcesRequest
                        {
                            AmountToPay = amountToPay,
                            LegalSources = legalSources
                        };
                        mGameSession.GameState.Prompt = $"Pay for install";
                        mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                        SetDecisionRequest(request);
                    }
                    else if (PendingEffectCostsExist())
                    {
                        PublishPendingEffectCostCardChoice();
                    }
                }
                else if (pa.Type == PlayerActionType.Activate && !pac.HasValue)
                {
                    var amountToPay = costs.Credits;
                    if (amountToPay > 0)
                    {
                        var legalSources = mGameSession.GameState.GetLegalCreditSources(ws.Player, SpendingType.Use, pa.Card1, pa.Ability);
                        var request = new SelectCreditSourcesRequest
                        {
                            AmountToPay = amountToPay,
                            LegalSources = legalSources
                        };
                        mGameSession.GameState.Prompt = $"Pay for ability";
                        mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                        SetDecisionRequest(request);
                    }
                    else if (PendingEffectCostsExist())
                    {
                        PublishPendingEffectCostCardChoice();
                    }
                }
                else if (pa.Type == PlayerActionType.Rez)
                {
                    var amountToPay = costs.Credits;
                    if (amountToPay > 0)
                    {
                        var legalSources = mGameSession.GameState.GetLegalCreditSources(ws.Player, SpendingType.Rez, pa.Card1);
                        var request = new SelectCreditSourcesRequest
                        {
                            AmountToPay = amountToPay,
                            LegalSources = legalSources
                        };
                        mGameSession.GameState.Prompt = $"Pay for rez";
                        mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                        SetDecisionRequest(request);
                    }
                    else if (PendingEffectCostsExist())
                    {
                        PublishPendingEffectCostCardChoice();
                    }
                }
                else if (pa.Type == PlayerActionType.Score)
                {
                    var amountToPay = costs.Credits;
                    if (amountToPay > 0)
                    {
                        var legalSources = mGameSession.GameState.GetLegalCreditSources(ws.Player, SpendingType.Score, pa.Card1);
                        var request = new SelectCreditSourcesRequest
                        {
                            AmountToPay = amountToPay,
                            LegalSources = legalSources
                        };
                        mGameSession.GameState.Prompt = $"Pay for score";
                        mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                        SetDecisionRequest(request);
                    }
                    else if (PendingEffectCostsExist())
                    {
                        PublishPendingEffectCostCardChoice();
                    }
                }
                else if (pa.Type == PlayerActionType.ShakeTag)
                {

                    var amountToPay = costs.Credits;
                    var legalSources = mGameSession.GameState.GetLegalCreditSources(ws.Player, SpendingType.RemoveTag);
                    var request = new SelectCreditSourcesRequest
                    {
                        AmountToPay = amountToPay,
                        LegalSources = legalSources
                    };
                    mGameSession.GameState.Prompt = $"Pay for losing tag";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                    SetDecisionRequest(request);
                }
                else if (pa.Type == PlayerActionType.Advance)
                {

                    var amountToPay = costs.Credits;
                    var legalSources = mGameSession.GameState.GetLegalCreditSources(ws.Player, SpendingType.Advance, pa.Card1);
                    var request = new SelectCreditSourcesRequest
                    {
                        AmountToPay = amountToPay,
                        LegalSources = legalSources
                    };
                    mGameSession.GameState.Prompt = $"Pay for advance";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                    SetDecisionRequest(request);
                }
                else if (pa.Type == PlayerActionType.PlayEventOrOp)
                {

                    var amountToPay = costs.Credits;
                    if (amountToPay > 0)
                    {
                        var legalSources = mGameSession.GameState.GetLegalCreditSources(ws.Player, SpendingType.Play, pa.Card1);
                        var request = new SelectCreditSourcesRequest
                        {
                            AmountToPay = amountToPay,
                            LegalSources = legalSources
                        };
                        mGameSession.GameState.Prompt = $"Pay for event/op";
                        mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                        SetDecisionRequest(request);
                    }
                    else if (PendingEffectCostsExist())
                    {
                        PublishPendingEffectCostCardChoice();
                    }
                }
                else if (pa.Type == PlayerActionType.Run)
                {

                    var amountToPay = costs.Credits;

                    var legalSources = mGameSession.GameState.GetLegalCreditSources(ws.Player, SpendingType.Run);
                    var request = new SelectCreditSourcesRequest
                    {
                        AmountToPay = amountToPay,
                        LegalSources = legalSources
                    };
                    mGameSession.GameState.Prompt = $"Pay for run";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                    SetDecisionRequest(request);
                }
            }
            // This branch runs independently of the pending-action branch above. Only Trash and
            // Steal produce a request, and any other access action leaves it unset.
            if(pac.HasValue)
            {
                var costs = mGameSession.TimingEngine.PendingCosts;
                CardInstance activeCard = mGameSession.GameState.AccessedCard;
                switch (pac.Value)
                {
                    case AccessAction.Trash:
                        {
                            var amountToPay = costs.Credits;
                            if (amountToPay > 0)
                            {
                                var legalSources = mGameSession.GameState.GetLegalCreditSources(ws.Player, SpendingType.TrashCorp, activeCard);
                                var request = new SelectCreditSourcesRequest
                                {
                                    AmountToPay = amountToPay,
                                    LegalSources = legalSources
                                };
                                mGameSession.GameState.Prompt = $"Pay for trash";
                                mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                                SetDecisionRequest(request);
                            }
                            else if (PendingEffectCostsExist())
                            {
                                PublishPendingEffectCostCardChoice();
                            }
                        }
                        break;
                    case AccessAction.Steal:
                        {
                            var amountToPay = costs.Credits;
                            if (amountToPay > 0)
                            {
                                var legalSources = mGameSession.GameState.GetLegalCreditSources(ws.Player, SpendingType.Steal, activeCard);
                                var request = new SelectCreditSourcesRequest
                                {
                                    AmountToPay = amountToPay,
                                    LegalSources = legalSources
                                };
                                mGameSession.GameState.Prompt = $"Pay for steal";
                                mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                                SetDecisionRequest(request);
                            }
                            else if (PendingEffectCostsExist())
                            {
                                PublishPendingEffectCostCardChoice();
                            }
                        }
                        break;
                }
            }
            // Nested cost payment uses the spending type and source card of the executing ability.
            // Since SetDecisionRequest throws on a second request, this relies on the branches
            // above having set nothing in the same call.
            if (ws.Reason == WaitReason.PayNestedCost)
            {
                var amountToPay = mGameSession.TimingEngine.PendingCosts.Credits;
                var context = mGameSession.TimingEngine.GetExecutingAbilityActivation();
                if (amountToPay > 0)
                {
                    var nestedCost = mGameSession.TimingEngine.GetNestedCostForCurrentInstruction();
                    var legalSources = mGameSession.GameState.GetLegalCreditSources(
                        ws.Player, nestedCost.SpendingType, context.Data.SourceCard, context.Ability);
                    var request = new SelectCreditSourcesRequest
                    {
                        AmountToPay = amountToPay,
                        LegalSources = legalSources
                    };
                    mGameSession.GameState.Prompt = $"Pay for nested cost";
                    mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                    SetDecisionRequest(request);
                }

                else {               
                    if (PendingEffectCostsExist())
                    {
                        // The nested cost's invocation data is passed on so the effect-cost
                        // context comes from the executing ability rather than from the pending
                        // action.
                        PublishPendingEffectCostCardChoice(context.Data);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the request for choosing cards to trash as part of an install. ICE, non-ICE corp
        /// cards and runner programs are checked separately, so whichever of these match the card
        /// adds a request. It needs a pending action, because Card1 is read without a null check.
        /// </summary>
        private void OfferTrashOnInstallActions()
        {
            var ap = mGameSession.TimingEngine.GetActiveActionProcedure();
            var pa = ap?.PendingAction;
            var cardToInstall = pa.Card1;
            if (cardToInstall.Info.Type == CardType.ICE)
            {

                // Installing ice, you may need to trash some installed cards (the server you are installing to)
                Server targetServer = pa.Server;

                // The minimum number of ice to trash is the ice install cost minus the credits
                // available for it, with a floor of zero. A cost of 3 against 1 available credit
                // requires at least 2 of the server's ice.
                var iceInstallActionCost = mGameSession.GameState
                    .GetIceInstallActionCost(pa, pa.Server).Credits;

                var paymentForIceInServerInstall = mGameSession.GameState
                    .GetTotalCreditsForExpenditure(PlayerSide.Corporation, SpendingType.Install, cardToInstall);

                var requiredTrashes = iceInstallActionCost - paymentForIceInServerInstall;
                requiredTrashes = System.Math.Max(requiredTrashes, 0);
                var request = new ChooseCardsRequest
                {
                    Reason = ChooseCardsRequestReason.InstallTrash,
                    OptionIds = targetServer.Ice.Select(card => (int)card.InstanceID).ToList(),
                    MaxToChoose = targetServer.Ice.Count,
                    MinToChoose = requiredTrashes
                };
                mGameSession.GameState.Prompt = $"Trash cards for install";
                mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                SetDecisionRequest(request);

            }
            if (pa.Type == PlayerActionType.InstallCorp && cardToInstall.Info.Type != CardType.ICE)
            {
                // Non-ICE corp installs may trash any number of cards already in the target
                // server, from none up to all of them. Cards already queued in
                // PendingInstallTrashes are left out.
                List<CardInstance> options = pa.Server.GetInstalledCards().Where(ic => !ap.PendingInstallTrashes.Contains(ic)).ToList();
                var request = new ChooseCardsRequest
                {
                    Reason = ChooseCardsRequestReason.InstallTrash,
                    OptionIds = options.Select(card => (int)card.InstanceID).ToList(),
                    MaxToChoose = options.Count,
                    MinToChoose = 0
                };
                mGameSession.GameState.Prompt = $"Trash cards for install";
                mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                SetDecisionRequest(request);
            }

            if (cardToInstall.IsProgram)
            {
                CardInstance hostcard = pa.Card2;
                var installCreditCost = GameState.GetInstallRunnerCardActionCost(pa).Credits;
                var paymentForInstall = mGameSession.GameState
                    .GetTotalCreditsForExpenditure(PlayerSide.Runner, SpendingType.Install, cardToInstall);

                // The new program's memory counts when it has no host or when the host lets hosted
                // programs use MU. Otherwise the program is treated as needing no memory.
                var memoryCostOfNewCardIfHosted = hostcard == null || GameState.WillProgramMUCountIfHosted(cardToInstall, hostcard) ? cardToInstall.GetFinalMemoryCost() : 0;
                var availableMemory = GameState.GetAvailableMemoryForProgram(cardToInstall);
                List<CardInstance> choicesInRig = GameState.Rig.Where(c => c.IsProgram).ToList();
                var cardWeWouldHostTo = hostcard;
                // The intended host and each card above it in the host chain are removed from the
                // trash choices. This stops the card from trashing the thing it is about to sit
                // on.
                while (cardWeWouldHostTo != null)
                {         
                    choicesInRig.Remove(cardWeWouldHostTo);
                    cardWeWouldHostTo = cardWeWouldHostTo.HostParent;
                }
                var constraints = new List<WeightedConstraint>();
                {
                    // When the other sources cannot cover the install, programs must supply the
                    // rest. The "Retain Credits" cap limits how many credits the trashed programs
                    // may take with them. With cost 4 and 5 available, 3 of them on programs, 2
                    // must come from programs, so the trashed programs may hold at most 1 credit.
                    var availablePrograms = GameState.InstalledPrograms().Where(program => program.CanPayForExpenditure(SpendingType.Install, cardToInstall)).ToList(); ;
                    var paymentForInstallFromPrograms = availablePrograms.Sum(programCreditSource => programCreditSource.Credits);
                    var paymentForInstallFromOtherSources = paymentForInstall - paymentForInstallFromPrograms;

                    var minimumCreditsFromPrograms = System.Math.Max(0, installCreditCost - paymentForInstallFromOtherSources);
                    var maximumCreditsFromPrograms = paymentForInstallFromPrograms - minimumCreditsFromPrograms;
                    if (minimumCreditsFromPrograms > 0)
                    {
                        var retainCredits = new WeightedConstraint
                        {
                            Category = "Retain Credits",
                            MinimumSum = 0,
                            MaximumSum = maximumCreditsFromPrograms,
                            Weights = new List<int>()
                        };
                        // Each weight lines up by index with the choice list that becomes
                        // OptionIds. Programs that cannot pay for this install weigh 0.
                        foreach (var choice in choicesInRig)
                        {
                            // retain credits
                            retainCredits.Weights.Add(availablePrograms.Contains(choice) ? choice.Credits : 0);
                        }
                        constraints.Add(retainCredits);
                    }
                }
                //trash at least enough to free up the memory we need
                var minimumMemoryToFreeUp = System.Math.Max((memoryCostOfNewCardIfHosted - availableMemory), 0);
                if (minimumMemoryToFreeUp > 0)
                {
                    var freeUpMemory = new WeightedConstraint
                    {
                        Category = "Free up memory",
                        MinimumSum = minimumMemoryToFreeUp,
                        MaximumSum = int.MaxValue,
                        Weights = new List<int>()
                    };
                    foreach (var choice in choicesInRig)
                    {
                        // freeup memory
                        freeUpMemory.Weights.Add(choice.CountMemoryCost() ? choice.GetFinalMemoryCost() : 0);
                    }
                    constraints.Add(freeUpMemory);
                }

                if (hostcard != null)
                {
                    var availableHostSlots = hostcard.CardRules.GetHostCapacity() - hostcard.HostChildren.Count;
                    // A host with a limited capacity and no free slot forces at least one of its
                    // current children to be trashed. Each child weighs 1 and every other choice
                    // weighs 0.
                    if (hostcard.CardRules.GetHostCapacity() > 0 && availableHostSlots == 0)
                    {
                        var slotsMinimum = 1;
                        var freeUpHostSlots = new WeightedConstraint
                        {
                            Category = "Free up host slots",
                            MinimumSum = slotsMinimum,
                            MaximumSum = int.MaxValue,
                            Weights = new List<int>()
                        };
                        foreach (var choice in choicesInRig)
                        {
                            // opportunity to free up more host slots
                            freeUpHostSlots.Weights.Add(hostcard.HostChildren.Contains(choice) ? 1 : 0);
                        }
                        constraints.Add(freeUpHostSlots);
                    }
                    {
                        // When the host's own MU capacity cannot take the new program, its
                        // children's memory must cover the gap. A host with 2 MU holding 1 MU of
                        // programs, receiving a 2 MU program, must lose at least 1 MU.
                        var currentMemoryCost = hostcard.HostChildren.Sum(card => card.GetFinalMemoryCost());
                        var availableMemoryInHost = hostcard.CardRules.GetHostMUCapacity() - currentMemoryCost;
                        if (hostcard.CardRules.GetHostMUCapacity() > 0 && availableMemoryInHost < cardToInstall.GetFinalMemoryCost())
                        {
                            var memoryToFreeUpInHost = (cardToInstall.GetFinalMemoryCost() - availableMemoryInHost);
                            var freeUpHostMemory = new WeightedConstraint
                            {
                                Category = "Free up host MU",
                                MinimumSum = memoryToFreeUpInHost,
                                MaximumSum = int.MaxValue,
                                Weights = new List<int>()
                            };
                            foreach (var choice in choicesInRig)
                            {
                                // trash cards installed to the hosting card that are using memory unit for the  slot to host us
                                freeUpHostMemory.Weights.Add(hostcard.HostChildren.Contains(choice) ? choice.GetFinalMemoryCost() : 0);
                            }
                            constraints.Add(freeUpHostMemory);
                        }
                    }
                }

                // Every trash is optional at the top level, from zero to all choices. The weighted
                // constraints, aligned with OptionIds, carry the real minimums.
                var request = new ChooseCardsRequest
                {
                    Reason = ChooseCardsRequestReason.InstallTrash,
                    OptionIds = choicesInRig.Select(card => (int)card.InstanceID).ToList(),
                    MaxToChoose = choicesInRig.Count,
                    MinToChoose = 0,

                    Constraints = constraints
                };
                mGameSession.GameState.Prompt = $"Trash cards for install";
                mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                SetDecisionRequest(request);
            }
        }

        /// <summary>
        /// Offers AutoPump, AutoBreak and AutoPumpAndBreak for a card during an ice encounter. The
        /// card must have exactly one icebreaking ability, and pumping is considered only when it
        /// also has exactly one pump ability. Costs are added up from the repeated pump and break
        /// uses needed to deal with the encountered ice.
        /// </summary>
        private void AddAutobreakActions(CardInstance card)
        {
            if(GameState.EncounteredIce == null )
                return;
            var playerSide = PlayerSide.Runner;
            var icebreakingAbilities = card.GetFinalPaidAbilities().Where(ia => ia.Tags.Contains(AbilityTag.Icebreaking));
            var pumpingAbilities = card.GetFinalPaidAbilities().Where(ia => ia.Tags.Contains(AbilityTag.Pump));

            if (icebreakingAbilities.Count() != 1)
                return;
            Ability pumpAbility = null;
            AbilityInvocationData pumpInvocationData = null;
            bool autoPumpAvailable = false;
            if (pumpingAbilities.Count() == 1)
            {
                pumpAbility = pumpingAbilities.First();
                pumpInvocationData = new AbilityInvocationData(mGameSession.GameState, mGameSession.TimingEngine)
                {
                    SourceCard = card,
                    SourceAbility = pumpAbility,
                };
                var pumpMeetsConditions = pumpAbility.MeetsAbilityConditions(pumpInvocationData);
                var halfAssedPumpConditions = pumpAbility.MeetsHalfAssedNCIGSConditions(pumpInvocationData);
                // Auto-pumping needs the pump ability to meet both condition checks, not be an
                // access ability and be controlled by the runner.
                autoPumpAvailable = !pumpAbility.IsAccessAbility && pumpMeetsConditions && halfAssedPumpConditions && pumpAbility.Controller == playerSide;
            }
            var strongEnoughWithoutPump = card.GetFinalStrength() >= GameState.EncounteredIce.GetFinalStrength();
            var breakingAbility = icebreakingAbilities.First();
            var iba = new AbilityInvocationData(mGameSession.GameState, mGameSession.TimingEngine)
            {
                SourceCard = card,
                SourceAbility = breakingAbility,
            };
            var halfAssedNCIGSConditions = breakingAbility.MeetsHalfAssedNCIGSConditions(iba);
            var fullyMeetsConditions = breakingAbility.MeetsAbilityConditions(iba);
            var nonInterfaceConditions = breakingAbility.MeetsAbilityConditionsWithIgnoreFlags(iba, AbilityConditionFlags.Interface);
            var breakCost = mGameSession.GameState.GetModifiedCostForPaidAbility(breakingAbility, card);
            // Breaking automatically needs the breaking ability to cost no clicks, not be an
            // access ability, pass the half-assed condition check, be affordable and be controlled
            // by the runner.
            bool autoBreakAvailable = breakCost.Clicks == 0 && !breakingAbility.IsAccessAbility && halfAssedNCIGSConditions && GameState.CanPayCosts(card, breakCost, SpendingType.Use, playerSide, breakingAbility)
                    && breakingAbility.Controller == playerSide;
            // This covers a breaker that is usable but currently fails its full conditions while
            // passing them with interface conditions ignored. That is the case where pumping could
            // make it fire.
            bool extraBreakingLimitReachedCheck = (autoBreakAvailable && !fullyMeetsConditions) // optimization to break if we know pump is firing
                 && nonInterfaceConditions;
            // This is true for any AutoBreakAmount except -1. Since auto-breaking below requires
            // it, -1 turns auto-breaking off for the ability.
            bool autoBreakLimitReached = breakingAbility.AutoBreakAmount != -1;
            bool anySubLimitModifierAvailable = false;
            // Any state effect that sets a maximum number of subroutine breaks for the encountered
            // ice disables every auto-break offer.
            foreach (var effect in GameState.GetStateEffects())
            {
                if (effect.GetMaxSubBreaksFromSet(GameState.EncounteredIce) != null)
                {
                    anySubLimitModifierAvailable = true;
                    break;
                }
            }
            var pumpNeededForBreaking = extraBreakingLimitReachedCheck && autoPumpAvailable && !strongEnoughWithoutPump;
            var anyAutoBreakingAvailable = autoBreakLimitReached && !anySubLimitModifierAvailable && (pumpNeededForBreaking || (autoBreakAvailable && fullyMeetsConditions));
            Costs pumpCosts = Costs.NONE;
            Costs breakCosts = Costs.NONE;
            Costs combinedCosts = Costs.NONE;
            if (pumpNeededForBreaking)
            {
                // Pump costs are worked out only when the pump's first instruction yields a single
                // StrengthModifierState effect. The boost count is the strength gap divided by the
                // modifier, rounded up. For ice at 5, breaker at 2 and modifier 2, the count is
                // (5-2+2-1)/2 = 2 boosts, reaching 6.
                var effects = pumpAbility.Instructions[0].EffectsFunc.Invoke(pumpInvocationData);
                if (effects.Length == 1)
                {
                    if (effects[0] is StateCreationEffect sce && sce.StateEffect is StrengthModifierState srms)
                    {
                        var totalRequired = GameState.EncounteredIce.GetFinalStrength() - card.GetFinalStrength() + srms.Modifier;
                        var boosts = (totalRequired - 1) / srms.Modifier;
                        for (var i = 0; i < boosts; ++i)
                        {
                            var pumpCost = mGameSession.GameState.GetModifiedCostForPaidAbility(pumpAbility, card);
                            pumpCosts = Costs.Combine(pumpCosts, pumpCost);
                        }
                    }
                }
            }
            if (anyAutoBreakingAvailable)
            {
                // Break uses are the unbroken subroutines divided by AutoBreakAmount, rounded up.
                // Three unbroken with an amount of 2 need (3+2-1)/2 = 2 uses, and an amount of 0
                // means a single use.
                var unbrokenSubCount = mGameSession.TimingEngine.GetBrokenSubroutines().Where(isBroken => !isBroken).Count();
                var count = 1;
                if(breakingAbility.AutoBreakAmount != 0)
                    count = (unbrokenSubCount + breakingAbility.AutoBreakAmount - 1) / breakingAbility.AutoBreakAmount;
                for (var i = 0; i < count; ++i)
                {
                    breakCosts = Costs.Combine(breakCosts, breakCost);
                }
                combinedCosts = Costs.Combine(pumpCosts, breakCosts);
            }
            // AutoPump needs only the pump costs to be affordable. AutoBreak applies when no pump
            // is needed and the breaks are affordable. AutoPumpAndBreak needs the combined cost,
            // so AutoPump and AutoPumpAndBreak can both be offered at once.
            var canFireInSingleMotion = pumpNeededForBreaking && GameState.CanPayCosts(card, pumpCosts,
                                    SpendingType.Use, playerSide, pumpAbility);

            var canOnlyFireBreaks = !pumpNeededForBreaking && anyAutoBreakingAvailable && GameState.CanPayCosts(card, breakCosts,
                                    SpendingType.Use, playerSide, breakingAbility);

            var canPumpAndBreak = pumpNeededForBreaking && anyAutoBreakingAvailable && GameState.CanPayCosts(card, combinedCosts,
                                    SpendingType.Use, playerSide, breakingAbility);

            if (canFireInSingleMotion)
            {
                 AddAvailableAction(PlayerActionType.AutoPump, card);
            }

            if (canOnlyFireBreaks)
            {
                AddAvailableAction(PlayerActionType.AutoBreak, card);

            }
            if (canPumpAndBreak)
            {
                AddAvailableAction(PlayerActionType.AutoPumpAndBreak, card);
            }
        }




        /// <summary>
        /// Exposes the expanded proposals in the model form the protocol sends to clients.
        /// </summary>
        public static List<AvailableActionModel> ProcessProposedAction(PlayerSide decidingPlayer, AvailableAction proposedAction, CGameState gameState)
        {
            return ProcessProposedActionInternal(decidingPlayer, proposedAction, gameState).Select(aa => aa.ToModel()).ToList();
        }

        /// <summary>
        /// Turns a partly specified client action into every concrete legal variant. An empty list
        /// means the proposal is not legal now, and types not handled here trip Asserts.Fail. Each
        /// accepted entry is a shallow copy, so changes such as a host or server never reach the
        /// proposal.
        /// </summary>
        public static List<AvailableAction> ProcessProposedActionInternal(PlayerSide decidingPlayer, AvailableAction proposedAction, CGameState gameState)
        {
            var ret = new List<AvailableAction>();
            // A proposed rez is kept when the card is still unrezzed, no effect prohibits the rez
            // and the cost is affordable. Timing-window and approached-ice rules are not checked
            // here.
            if (proposedAction.Type == PlayerActionType.Rez)
            {
                var cost = gameState.GetActionCosts(proposedAction, SpendingType.Rez);
                var anyEffectProhibitsRez = gameState.GetStateEffects().Any(e => e.ProhibitRez(proposedAction.Card1));
                var canPayForRez = gameState.CanPayCosts(proposedAction.Card1, cost, SpendingType.Rez, decidingPlayer);
                if(proposedAction.Card1.CardState == CardState.Unrezzed && !anyEffectProhibitsRez && canPayForRez)
                {
                    ret.Add(proposedAction.GetShallowCopy());
                }
            }
            else if (proposedAction.Type == PlayerActionType.InstallRunner)                
            {
                if(proposedAction.Card1.RunnerInstallable)
                {
                    var cost = gameState.GetActionCosts(proposedAction, SpendingType.Install);
                    var canPayForInstall = gameState.CanPayCosts(proposedAction.Card1, cost, SpendingType.Install, decidingPlayer);
                    // The runner install expands into one variant per valid in-play host, with the
                    // host in Card2, plus an unhosted variant unless the card needs a host.
                    if (proposedAction.Card1.CanPlay() && canPayForInstall)
                    {
                        foreach (CardInstance ci in gameState.AllCardInstances)
                        {
                            var isValidHostedInstall = gameState.IsValidHostedInstall(proposedAction.Card1, ci);
                            if (ci.IsInPlayArea() && isValidHostedInstall)
                            {
                                var actionWithHost = proposedAction.GetShallowCopy();
                                actionWithHost.Card2 = ci;
                                ret.Add(actionWithHost);
                            }
                        }
                        if (!proposedAction.Card1.CardRules.RequiresHost)
                        {
                            ret.Add(proposedAction.GetShallowCopy()); // null host is ok since it has no valid host targets
                        }
                    }
                }
            }
            else if (proposedAction.Type == PlayerActionType.InstallCorp)
            {

                if (proposedAction.Server != null)
                {
                    // A proposed server whose InstanceID is -1 maps to the null server entry, and
                    // any other server is tried alone. Without a server, every server and the null
                    // entry are tried.
                    ret.AddRange(GetLegalCorpInstallActions(gameState, proposedAction.Card1, decidingPlayer, proposedAction, new List<Server> { proposedAction.Server.InstanceID != -1 ? proposedAction.Server : null }));
                }
                else
                {
                    ret.AddRange(GetLegalCorpInstallActions(gameState,
                 proposedAction.Card1, decidingPlayer, proposedAction));
                }
            }
            else if (proposedAction.Type == PlayerActionType.Run)
            {
                // A proposed run keeps its server if that server is allowed and affordable. A run
                // with no server expands to one copy per allowed, affordable server.
                if (proposedAction.Server != null)
                {
                    var runCosts = gameState.GetActionCosts(proposedAction, SpendingType.Run);
                    var canPayForRun = gameState.CanPayCosts(null, runCosts,
                        SpendingType.Run, decidingPlayer);
                    var allEffectsAllowRunToServer = gameState.GetStateEffects().All(e => e.CanRun(proposedAction.Server));
                    if (allEffectsAllowRunToServer && canPayForRun)
                    {
                        ret.Add(proposedAction.GetShallowCopy());
                    }
                }
                else
                { // server is null, add an option to run every server
                    foreach (var server in gameState.Servers)
                    {

                        var avail = proposedAction.GetShallowCopy();
                        avail.Server = server;
                        var cost = gameState.GetActionCosts(avail, SpendingType.Run);
                        var canPayForRun = gameState.CanPayCosts(null, cost,
                            SpendingType.Run, decidingPlayer);
                        var allEffectsAllowRunToServer = gameState.GetStateEffects().All(e => e.CanRun(server));
                        if (allEffectsAllowRunToServer && canPayForRun)
                        {
                            ret.Add(avail);
                        }
                    }
                }
            }
            else if (proposedAction.Type == PlayerActionType.PlayEventOrOp)
            {
                // A proposed event or operation expands into hosted variants and an unhosted
                // variant, as in DetermineLegalActions. Single-target expansion is not repeated
                // here.
                var cardToPlay = proposedAction.Card1;
                var cost = gameState.GetActionCosts(proposedAction, SpendingType.Play);
                var canPayForPlay = gameState.CanPayCosts(cardToPlay, cost, SpendingType.Play, decidingPlayer);
                var cardCanBePlayed = cardToPlay.CanPlay() && canPayForPlay;
                if (cardCanBePlayed && canPayForPlay)
                {
                    {
                        foreach (CardInstance ci in gameState.AllCardInstances)
                        {
                            var isValidHostedInstall = gameState.IsValidHostedInstall(cardToPlay, ci);
                            if (ci.IsInPlayArea() && isValidHostedInstall)
                            {
                                var actionWithHost = proposedAction.GetShallowCopy();
                                actionWithHost.Card2 = ci;
                                ret.Add(actionWithHost);
                            }
                        }
                        if (!cardToPlay.CardRules.RequiresHost)
                        {
                            ret.Add(proposedAction.GetShallowCopy()); // null host is ok since it has no valid host targets
                        }
                    }
                }
            }
            else if (proposedAction.Type == PlayerActionType.PassPriority)
            {
                // Passing priority, click-for-credit, click-to-draw and purge are accepted as they
                // stand, with no further check.
                ret.Add(proposedAction.GetShallowCopy());
            }
            else if (proposedAction.Type == PlayerActionType.ClickForCredit)
            {
                ret.Add(proposedAction.GetShallowCopy());
            }
            else if (proposedAction.Type == PlayerActionType.ClickToDraw)
            {
                ret.Add(proposedAction.GetShallowCopy());
            }
            else if (proposedAction.Type == PlayerActionType.Purge)
            {
                ret.Add(proposedAction.GetShallowCopy());
            }
            else if (proposedAction.Type == PlayerActionType.Score)
            {
                var card = proposedAction.Card1;
                var anyEffectProhibitsScore = gameState.GetStateEffects().Any(e => e.ProhibitScore(card));
                var cost = gameState.GetActionCosts(proposedAction, SpendingType.Score);
                var canPayForScore = gameState.CanPayCosts(card, cost, SpendingType.Score, decidingPlayer);
                // A proposed score repeats the zone, prohibition, cost and advancement checks. The
                // turn-state restriction used in DetermineLegalActions is not applied.
                if (card.Info.Type == CardType.Agenda && card.Zone == CardInstanceZoneType.CorpInstalled
                    && !anyEffectProhibitsScore && canPayForScore
                    && card.AdvancementTokens >= card.GetFinalAdvancementCost())
                {
                    ret.Add(proposedAction.GetShallowCopy());
                }
            }
            else
            {
                Asserts.Fail($"Unhandle action type {proposedAction.Type} when processing proposed actions");
            }
            return ret;
        }

        /// <summary>
        /// True only when the effect-cost list exists and holds at least one entry.
        /// </summary>
        private bool PendingEffectCostsExist()
        {
            return mGameSession.TimingEngine.PendingCosts.EffectCosts != null
                      && mGameSession.TimingEngine.PendingCosts.EffectCosts.Count > 0;
        }

        /// <summary>
        /// Only the first pending effect cost is offered, as a card choice between its Min and Max.
        /// If that cost has no SelectionFunc, no request is set. The invocation data is non-null
        /// only for nested costs.
        /// </summary>
        private void PublishPendingEffectCostCardChoice(AbilityInvocationData nestedCostAbilityInvocationData = null)
        {
            var effectCost = mGameSession.TimingEngine.PendingCosts.EffectCosts[0];
            if (effectCost.SelectionFunc != null)
            {
                var effectCostContext = mGameSession.TimingEngine.CreateEffectCostContextForPendingActionOrAbilityInProgress(nestedCostAbilityInvocationData);
                mGameSession.GameState.Prompt = $"Choose cards for {effectCostContext.SourceCard.Info.Title} ({effectCost})";
                mGameSession.GameState.OpponentPrompt = $"Waiting for opponent...\n({mGameSession.GameState.Prompt})";
                SetDecisionRequest(new ChooseCardsRequest
                {
                    Reason = ChooseCardsRequestReason.EffectCost,
                    MinToChoose = effectCost.Min,
                    MaxToChoose = effectCost.Max,
                    OptionIds = effectCost.SelectionFunc(effectCostContext).Select(card => (int)card.InstanceID).ToList()
                });
            }
        } 
        /// <summary>
        /// Jacking out is allowed unless some state effect forbids it.
        /// </summary>
        private bool CanJackOut()
        {
            return GameState.GetStateEffects().Any(e => !e.CanJackOut()) == false;

        }

        /// <summary>
        /// Only agendas can be stolen, and only when every state effect allows it.
        /// </summary>
        private bool CanStealAccessedCard(CardInstance card)
        {
            if (card.Info.Type != CardType.Agenda)
                return false;
            return GameState.GetStateEffects().All(e => e.CanSteal(card));
        }

        /// <summary>
        /// A card cannot be trashed when it is in Archives, when any effect prohibits the trash, or
        /// when it has no final trash cost.
        /// </summary>
        private bool CanTrashAccessedCard(CardInstance card)
        {
            if (card.Zone == CardInstanceZoneType.Archives)
                return false;
            if (GameState.GetStateEffects().Any(e => e.ProhibitTrash(card)))
                return false;
            return card.GetFinalTrashCost().HasValue;
        }

        /// <summary>
        /// Checks an ability in order from the cheapest test: affordability, prohibitions and
        /// controller first, then full conditions and half-assed conditions using preview
        /// invocation data. The card may be null, as it is for the basic draw ability.
        /// </summary>
        private bool CanActivateAbility(PlayerSide player, CardInstance card, Ability ability)
        {
            var cost = GameState.GetActionCosts(new AvailableAction
            {
                Type = PlayerActionType.Activate,
                Card1 = card,
                Ability = ability
            }, SpendingType.Use);
            var canPayForAbility = GameState.CanPayCosts(card, cost, SpendingType.Use, player, ability);
            var anyEffectProhibitsActivation = mGameSession.GameState.GetStateEffects()
                .Any(e => e.IsAbilityActivationProhibited(player, card, ability));
            if (!(canPayForAbility && !anyEffectProhibitsActivation && ability.Controller == player))
                return false;
            var previewInvocationData = new AbilityInvocationData(mGameSession.GameState, mGameSession.TimingEngine)
            {
                SourceCard = card,
                SourceAbility = ability,
            };
            if (!ability.MeetsAbilityConditions(previewInvocationData))
                return false;

            if (!ability.MeetsHalfAssedNCIGSConditions(previewInvocationData))
                return false;
            return true;
        }
    }
}
