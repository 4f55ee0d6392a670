/*
 * Strategy hints for the AI, one method per card or group of cards, each tied to card titles and a
 * side (Runner, Corporation or both) through CardStrategyHint attributes. Each method takes a
 * hint-data object that carries the game state and whatever the hint is about: a server, an ice,
 * an icebreaker, an available action, or a list of offered cards. Depending on the question it
 * returns a score, a yes/no answer, a choice index, a chosen action, or chosen cards. The methods
 * only read the game state and rely on shared helpers of the partial class for knowledge, economy
 * and threat estimates. GetIceSwapPair is shared by two entry points, Hna's trigger decision and
 * Tao Salonga's card choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        /// <summary>
        /// Defence value for a server that Clarity Assessment Network sits in, worth keeping while
        /// the Runner still has something to guess about there.
        /// </summary>
        [CardStrategyHint(CardTitle = "Clarity Assessment Network", PlayerAffected = For.Both)]
        private int ClarityAssessmentNetworkDefenceValue(CardSpecificServerHintData data)
        {            
            // Scores 2 only when three things hold: the evaluated server is the one holding this
            // card, the Runner knows no asset or agenda in its root, and at least one root card is
            // still unknown to the Runner. For example, a root with one unknown card and one known
            // upgrade gives 2, and a known asset gives 0. An empty root fails the last check and
            // gives 0.
            if (data.Server == data.GameState.GetServerByCardInstance(data.ThisCard) //Server has Clarity
                && !data.Server.Root.Any(c => IsCardKnownToRunner(c) //Runner knows everything there
                                              && (c.Info.Type == CardType.Asset || c.Info.Type == CardType.Agenda))
                && data.Server.Root.Any(c => !IsCardKnownToRunner(c))) //Corp still has something secret
            {
                return 2;
            }
            return 0;
        }

        [CardStrategyHint(CardTitle = "Mahkota Hangzhou", PlayerAffected = For.Both)]
        private bool MahkotaHangzhouIsRelevant(CGameState gameState, CardInstance installedMahkota, List<AvailableAction> actions)
        {
            //Recompute listed actions as if Mahkota did not exist (otherwise she may hide assets)
            if (IsApproachingServerWithUpgrade(gameState, installedMahkota)) //Approaching her server and Mahkota should reveal it
            {
                // When the Runner is approaching Mahkota's server and she would reveal it, she
                // only matters if the run server's root holds an asset she could identify.
                return GetRunServer(gameState).Root.Any(c => c.Info.Type == CardType.Asset); //There is something to identify
            }

            //We are going after Mahkota server without Mahkota anyway
            Server mahkotaServer = gameState.GetServerByCardInstance(installedMahkota);
            // Otherwise she matters if some offered rez targets ICE protecting her server and
            // costs more than a threshold. The threshold is 0 credits when the root holds an asset
            // and 1 when it does not. For example, a 1-credit ice counts with an asset in the
            // root, but without one it fails because 1 > 1 is false.
            return actions.Any(aa => aa.Type == PlayerActionType.Rez && aa.Card1.Info.Type == CardType.ICE
                                     && mahkotaServer.Ice.Contains(aa.Card1)
                                     && gameState.GetRezCost(aa.Card1).Credits
                                     > (mahkotaServer.Root.Any(c => c.Info.Type == CardType.Asset) ? 0 : 1));
        }

        [CardStrategyHint(CardTitle = "Cleaver", PlayerAffected = For.Runner)]
        private int CleaverCreditsPreference(CardSpecificHintData data)
        {
            // Cleaver has two hints making the same economy query; this one pays 4 only when
            // credits are the preferred economy.
            return GetPreferenceCreditOrCardEconomy(data.GameState,PlayerSide.Runner,6,4) == For.Credits ? 4 : 0;
        }

        [CardStrategyHint(CardTitle = "Cleaver", PlayerAffected = For.Runner)]
        private int CleaverCardEconomyPreference(CardSpecificHintData data)
        {
            // The companion to the credits hint above, paying 6 only when card economy is
            // preferred.
            return GetPreferenceCreditOrCardEconomy(data.GameState,PlayerSide.Runner,6,4) == For.CardEconomy ? 6 : 0;
        }

        [CardStrategyHint(CardTitle = "Deluxe Vehicle Rental", PlayerAffected = For.Runner)]
        private bool DeluxeVehicleRentalAllowsDraw(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Allows the extra draw only if one more card still leaves the current over-draw below
            // the maximum. For example, a current over-draw of 2 and a maximum of 4 gives 3 < 4,
            // which is allowed. A current over-draw of 3 gives 4 < 4, which is refused.
            return GetCurrentOverDraw(data.GameState, PlayerSide.Runner) + 1 < GetMaxOverDraw(data.GameState, PlayerSide.Runner);
        }

        [CardStrategyHint(CardTitle = "Dr. Lovegood", PlayerAffected = For.Runner)]
        private int DrLovegoodChoice(SimpleChoiceForAbilityHintData data)
        {
            // Picks choice index 0 when card economy is preferred, and index 1 in every other
            // case.
            return GetPreferenceCreditOrCardEconomy(data.GameState,PlayerSide.Runner,6,4) == For.CardEconomy ? 0 : 1;
        }

        //Not planning to do the known run, as we either don't know at all which asset it is or are certain
        private bool IsIndexingPreferredOverAccess(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // First case: neither trashing nor stealing the accessed card is on offer, and the
            // grip count available for reveal or trash, minus the cached cards worth keeping,
            // exceeds 1. For example, 5 - 3 = 2 qualifies, while 4 - 3 = 1 does not.
            if (!data.AvailableActions.Exists(aam => aam.Type == PlayerActionType.BasicAccessTrash || aam.Type == PlayerActionType.StealAccessedCard) //We won't take this card
                    && data.GameState.GripCountForRevealOrTrash - RunnerCachedCardsInHandWorthKeeping.Count > 1)  //We know Indexing would get us something valuable
            {
                // Second case: stealing is on offer but would lose the Runner the game, so
                // indexing is better than taking the card.
                return true;
            }

            else if (data.AvailableActions.Exists(aam => aam.Type == PlayerActionType.StealAccessedCard)
                    && IsActionGoingToLoseTheGame(data.GameState, PlayerSide.Runner, PlayerActionType.StealAccessedCard))
            {
                return true;
            }

            return false;
        }
        
        [CardStrategyHint(CardTitle = "Data Loop", PlayerAffected = For.Runner)]
        private List<CardInstance> DataLoopCardsToTrash(CardChoiceForAbilityHintData data)
        {
            // Takes the best trash target first, then the best among the remaining cards, so the
            // same card is never picked twice.
            CardInstance firstCard = GetBestTrashChoice(data.GameState,data.CardInstances, PlayerSide.Runner);
            CardInstance secondCard = GetBestTrashChoice(data.GameState, data.CardInstances.Where(c => c != firstCard).ToList(), PlayerSide.Runner);
            // The list is ordered by preference, with the better trash choice first.
            return new List<CardInstance>(){firstCard, secondCard};
        }

        [CardStrategyHint(CardTitle = "Memory-Diversion Comlink", PlayerAffected = For.Runner)]
        private bool MemoryDiversionComlinkCanHost(IcebreakerIceHintData data)
        {
            // Hosting is allowed when the breaker already sits on this ice or is not yet
            // installed, and the ice does not disable the cards it hosts.
            return (data.IcebreakerCard.HostParent == data.IceCard //Icebreaker in host
                    || !data.IcebreakerCard.IsInstalled()) //Don't block new choices from hosting elsewhere
                   && !IsKnownDisablerOfHostChildren(data.IceCard); //Don't use Taurus breakers in MDC
        }

        [CardStrategyHint(CardTitle = "Eli 1.0", PlayerAffected = For.Both)]
        private bool Eli1HostTarget(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // The action is approved only when its second card is the highest-threat choice among
            // installed ICE known to disable hosted cards. That choice comes from
            // GetHighestThreatScoreIce called with 0.
            return data.AvailableAction.Card2 == GetHighestThreatScoreIce(data.GameState, 0,
                data.GameState.GetInstalledCorpCards().Where(c => c.IsIce //Hosted Taurus derivatives
                                                                  && IsKnownDisablerOfHostChildren(c)).ToList());
        }

        [CardStrategyHint(CardTitle = "Hayley Kaplan: Universal Scholar", PlayerAffected = For.Runner)]
        private bool HayleyKaplanNeedsCredits(CardSpecificHintData data)
        {
            // Credit-hungry cards share this low-pool check; see also Flame War, Desperado and
            // Surfer.
            return IsRunnerCreditPoolLow(data.GameState);
        }

        [CardStrategyHint(CardTitle = "Woomera", PlayerAffected = For.Runner)]
        private bool WoomeraHasLimitedBreakers(CardSpecificHintData data)
        {
            // Woomera is worth it when any installed icebreaker counts as strength-limited.
            return data.GameState.InstalledIcebreakers().Any(c => IsIcebreakerWithLimitedStrength(data.GameState, c));
        }

        [CardStrategyHint(CardTitle = "Woomera", PlayerAffected = For.Runner)]
        private bool WoomeraHelpsAgainstIce(IcebreakerIceHintData data)
        {
            // Requires ice the Runner knows, plus an installed breaker that is compatible with it
            // but has lower final strength than the ice, so that Woomera closes a real gap.
            return IsCardKnownToRunner(data.IceCard) // Icebreaker knows the numbers
                   && data.GameState.InstalledIcebreakers().Any(c => IsCompatibleBreakerForIce(data.GameState, c, data.IceCard)
                                                                     && c.GetFinalStrength() < data.IceCard.GetFinalStrength());
        }
        
        [CardStrategyHint(CardTitle = "Hades Fragment", PlayerAffected = For.Runner)]
        private bool HadesFragmentReplaceAccess(ActionReplacementHintData data)
        {
            // Replaces the access only on a central server, and only while run potential is not
            // high.
            return data.OldAction.Server is CentralServer //Am going to access, a chance to rail HQ
                && !IsRunPotentialHigh();
        }

        [CardStrategyHint(CardTitle = "Hades Fragment", PlayerAffected = For.Runner)]
        private CardInstance HadesFragmentBreakerChoice(CardChoiceForAbilityHintData data)
        {
            //Note that this does nothing to prevent loops
            return GetBestIcebreakerFromListNotInGripOrInstalled(data.GameState, data.CardInstances);
        }

        [CardStrategyHint(CardTitle = "Hades Fragment", PlayerAffected = For.Runner)]
        private bool HadesFragmentHasTarget(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Any icebreaker in the Stack that is neither in the Grip nor installed gives the
            // ability a target.
            return GetAnyIcebreakerFromListNotInGripOrInstalled(data.GameState, data.GameState.Stack) != null; //Filter
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the install is worth it when three things
        /// hold: it fits in memory, the Stack holds a fetchable breaker, and one of two further
        /// conditions is met. Either a successful run already happened this turn and Hades Fragment
        /// is affordable, or the Grip holds none of the essential breaker subtypes still missing
        /// from play.
        /// </summary>
        [CardStrategyHint(CardTitle = "Hades Fragment", PlayerAffected = For.Runner)]
        private bool HadesFragmentInstallWorth(CardSpecificHintData data)
        {
            //We can afford it or it will be needed really soon
            return !WillMemoryBeExceededByInstall(data.GameState, data.ThisCard) //Can install
                   && GetAnyIcebreakerFromListNotInGripOrInstalled(data.GameState, data.GameState.Stack) != null //Has fragments
                   && (data.GameState.TurnHistory.SuccessfulRun() //Where we are going we don't need fragments
                       && data.GameState.CanPayCosts(data.ThisCard, data.GameState.GetInstallRunnerCardCost(data.ThisCard), SpendingType.Install, PlayerSide.Runner) //Can afford Hades Fragment
                       || !GetEssentialBreakerSubtypesNotInList(data.GameState.GetInstalledRunnerCards()).Any(st => data.GameState.GetGripForPlayOrInstall().Any(c => c.GetFinalSubtypes().Contains(st))));  //Grip holds none of the breakers we still need
        }

        /// <summary>
        /// Worth 0.1 per unrezzed ice on the server, but only when run potential is high or more
        /// than one ice is unrezzed, and the Corp's credits are below 5 + 5 × unrezzed count +
        /// Runner credits. For example, with 2 unrezzed ice, Corp 10 and Runner 4, the threshold is
        /// 19; 10 &lt; 19 gives 0.2. With one unrezzed ice and low run potential, the value is 0.
        /// </summary>
        [CardStrategyHint(CardTitle = "Casper", PlayerAffected = For.Corporation)]
        private double CasperProtectionValue(CardSpecificAvailableActionsServerHintData data)
        {
            //Eventually tends to underestimate the need (approaching HQ, Runner has high BAW, we have no ice in)
            return (IsRunPotentialHigh() || GetUnrezzedIce(data.Server).Count > 1)   //We don't plan the run (and want to complicate it), or have a couple of ice worth complicating
                   && (data.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) <  //And (more importantly) can't really afford a proper rez
                       5 + 5 * GetUnrezzedIce(data.Server).Count + data.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner))
                   ? 0.1 * GetUnrezzedIce(data.Server).Count : 0; //Try to keep it intact then (and the price goes up with the ice count)
        }

        [CardStrategyHint(CardTitle = "Memory-Diversion Comlink", PlayerAffected = For.Both)]
        private bool MemoryDiversionComlinkHostTarget(AvailableActionsActionSpecificForPurposesHintData data)
        {
            return data.AvailableAction.Card2 == GetHighestThreatScoreIce(data.GameState, 4,
                data.GameState.GetInstalledCorpCards().Where(c => c.IsIce //Hosted Taurus derivatives
                                                                  && IsKnownDisablerOfHostChildren(c)).ToList());
        }

        [CardStrategyHint(CardTitle = "Red Team", PlayerAffected = For.Both)]
        private double RedTeamRunPotential(CardSpecificAvailableActionsServerHintData data)
        {
            // Only centrals that have not yet been run successfully this turn get the extra
            // potential.
            return data.Server is CentralServer && !HasServerBeenSuccessfullyRunThisTurn(data.GameState,data.Server) ? RunnerStrategyParameters.RedTeamAdditionalRunPotential : 0;
        }

        [CardStrategyHint(CardTitle = "Hna, the Red Kami", PlayerAffected = For.Both)]
        private PlayerActionType HnaTriggerChoice(CardSpecificAvailableActionsHintData data)
        {
            // Hna's trigger is worth firing only when a full pair of ice to swap was found;
            // otherwise priority is passed.
            return GetIceSwapPair(data).Count == 2 ? PlayerActionType.SelectTrigger : PlayerActionType.PassPriority;
        }

        [CardStrategyHint(CardTitle = "Tao Salonga", PlayerAffected = For.Corporation)]
        private List<CardInstance> TaoSalongaSwapChoice(CardChoiceForAbilityHintData data)
        {
            // Tao's card list goes straight to the shared pair search, so it may come back empty.
            return GetIceSwapPair(data);
        }

        [CardStrategyHint(CardTitle = "Hna, the Red Kami", PlayerAffected = For.Corporation)]
        [CardStrategyHint(CardTitle = "Tao Salonga", PlayerAffected = For.Corporation)]
        private List<CardInstance> GetIceSwapPair(CardStrategyHintData data)
        {
            // Flip this constant to log per-ice scores and the chosen pair.
            const bool debug = false;
            CardInstance goodIceAsset = null;
            CardInstance poorIceAsset = null;
            List<CardInstance> candidates = new List<CardInstance>();
            bool newPositionOfHostedIceMatters = false;

            // Only Tao supplies a card choice list, so a failed cast means the caller is Hna and
            // every installed ICE becomes a candidate.
            CardChoiceForAbilityHintData tao = data as CardChoiceForAbilityHintData;
            if (tao != null)
            {
                candidates.AddRange(tao.CardInstances);
                newPositionOfHostedIceMatters = true;
                // For Tao, the first offered card is the default good ice in case none of the
                // candidates scores above zero.
                goodIceAsset = candidates[0]; //Put new choice in HQ as last
            }
            else //Hna
            {
                candidates.AddRange(data.GameState.GetInstalledCorpCards().Where(c => c.IsIce).ToList());
            }
            // Starting at 0 means an ice whose comparison score is zero or negative is never
            // picked as the good ice.
            double maxIceAssetScore = 0;
            foreach (CardInstance ice in candidates)
            {
                double score = 0;
                // Only ice the Runner already knows is scored, because the swap aims to move known
                // strong ice.
                if (IsCardKnownToRunner(ice))
                {
                    score = GetIceComparisonScore(data.GameState, ice);
                    if (debug) Utilities.Log(string.Format("ICS for {0} in {1}: {2}",ice, ice.Server, score));
                    if (score > maxIceAssetScore)
                    {
                        maxIceAssetScore = score;
                        goodIceAsset = ice;
                    }
                }
                else if (debug) { Utilities.Log(string.Format("ICS for {0} in {1}: [not known]", ice, ice.Server)); }

            }
            if (goodIceAsset != null) //replace with worst
            {
                if (newPositionOfHostedIceMatters)
                    poorIceAsset = candidates.First(c => c != goodIceAsset);

                maxIceAssetScore = GetIceThreatScore(data.GameState, goodIceAsset,null); //Do not rely on memorized InstalledIceCountInLastRun, other servers are the key
                // The loop below only considers ice on servers other than the good ice's own.
                candidates = candidates.Where(c => c.Server != goodIceAsset.Server).ToList(); //Not equal servers
                foreach (CardInstance ice in candidates)
                {
                    double score = GetIceThreatScore(data.GameState, ice, null);
                    // Using <= lets ties go to the later candidate and keeps any candidate scoring
                    // at or under the good ice's threat as the new baseline, so the lowest-threat
                    // one ends up as poor.
                    if (score <= maxIceAssetScore)
                    {
                        maxIceAssetScore = score;
                        poorIceAsset = ice;
                    }
                }
            }
            if (debug)
            {

                Utilities.Log("Tao choosing from " + string.Join(", ", data.GameState.GetInstalledCorpCards().Where(c => c.IsIce).Select(c => c.Info.Title + " (" + c.InstanceID + ") in " + c.Server + ": " + GetIceThreatScore(data.GameState, c, null)).ToList()));
                Utilities.Log(string.Format("Good: {0}", goodIceAsset));
                Utilities.Log(string.Format("Poor: {0}", poorIceAsset));
            }
            // Returns the pair as poor then good, or an empty list when either is missing. Hna's
            // hint reads that count to decide whether to trigger.
            return poorIceAsset != null && goodIceAsset != null ? new List<CardInstance>(){poorIceAsset, goodIceAsset} : new List<CardInstance>();
        }

        [CardStrategyHint(CardTitle = "Flame War", PlayerAffected = For.Runner)]
        private bool FlameWarNeedsCredits(CardSpecificHintData data)
        {
            return IsRunnerCreditPoolLow(data.GameState);
        }

        [CardStrategyHint(CardTitle = "Data Hitch", PlayerAffected = For.Runner)]
        [CardStrategyHint(CardTitle = "Deus X", PlayerAffected = For.Runner)]
        private bool DrawEffectHelpful(CardSpecificHintData data)
        {
            // Data Hitch and Deus X share one draw check, with 4, 1 and 1 passed through
            // unchanged.
            return IsDrawEffectHelpfulRightNow(data.GameState, PlayerSide.Runner,4,1,1);
        }

        private bool IsDoubleDrawAllowed(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Refuses when exactly two clicks remain; otherwise it requires two more cards to stay
            // under the maximum over-draw. For example, a current over-draw of 1 with a maximum of
            // 4 gives 3 < 4, which is allowed.
            return
                data.GameState.GetRemainingClicks(PlayerSide.Runner) != 2 //Over-draw with two clicks can be preferable vs drawing one card too many
                && GetCurrentOverDraw(data.GameState, PlayerSide.Runner) + 2 < GetMaxOverDraw(data.GameState, PlayerSide.Runner);
        }

        [CardStrategyHint(CardTitle = "Sim-Stim", PlayerAffected = For.Runner)]
        private bool SimStimHasUnfittingProgram(CardSpecificHintData data)
        {
            // Sim-Stim helps only if the Grip holds a program whose install would exceed memory.
            return data.GameState.GetGripForPlayOrInstall().Any(c => c.Info.Type == CardType.Program
                                                 && WillMemoryBeExceededByInstall(data.GameState,c)); //Something useful that does not fit
        }

        [CardStrategyHint(CardTitle = "Sim-Stim", PlayerAffected = For.Runner)]
        private AvailableActionModel SimStimInstallChoice(AvailableActionsHintData data)
        {
            // Picks the best Runner install by Grip priorities, or passes priority.
            return GetBestRunnerInstallOrPassPriority(data.GameState, data.AvailableActionModels, GetGripPriorities(data.GameState));
        }

        [CardStrategyHint(CardTitle = "Self-Destruct", PlayerAffected = For.Runner)]
        private bool SelfDestructRunPossible(CardSpecificHintData data)
        {
            // Decided by the cached run plan for R&D.
            return IsCachedRunPossibleForServer(data.GameState, data.GameState.RnD); //Non-Stepping Razor has no role here
        }

        [CardStrategyHint(CardTitle = "Self-Destruct", PlayerAffected = For.Runner)]
        [CardStrategyHint(CardTitle = "Titanium Ribs", PlayerAffected = For.Runner)]
        private double RnDVirusRunPotential(CardSpecificAvailableActionsServerHintData data)
        {
            // Pays the potential only on R&D while virus counters + 1 stay below the deck size.
            // For example, 3 counters and a deck of 5 gives 4 < 5, which pays; a deck of 4 does
            // not.
            return data.Server is RnD && data.ThisCard.VirusCounters + 1 < data.GameState.RnD.Deck.Count //More cards under reveal
                ? RunnerStrategyParameters.ConduitPotentialForGainingVirus : 0;
        }

        [CardStrategyHint(CardTitle = "Desperado", PlayerAffected = For.Runner)]
        private bool DesperadoNeedsCredits(CardSpecificHintData data)
        {
            return IsRunnerCreditPoolLow(data.GameState);
        }

        [CardStrategyHint(CardTitle = "Caldera", PlayerAffected = For.Runner)]
        private double CalderaRunPotential(CardSpecificAvailableActionsServerHintData data)
        {
            // Gives 1 only for HQ or R&D whose protection the Runner already knows; every other
            // server gives 0.
            return !(data.Server is HQ || data.Server is RnD) || !IsServerProtectionKnownToRunner(data.Server)
                ? 0 : 1;
        }

        [CardStrategyHint(CardTitle = "Overclock", PlayerAffected = For.Runner)]
        private double OverclockRunPotential(CardSpecificAvailableActionsServerHintData data)
        {
            // A flat run-assistance value, applied whatever the server is.
            return RunnerStrategyParameters.OverclockRunAssistance;
        }

        [CardStrategyHint(CardTitle = "Surfer", PlayerAffected = For.Runner)]
        private bool SurferNeedsCredits(CardSpecificHintData data)
        {
            return IsRunnerCreditPoolLow(data.GameState);
        }

        [CardStrategyHint(CardTitle = "Surfer", PlayerAffected = For.Runner)]
        private bool SurferMemoryTight(CardSpecificHintData data)
        {
            // Counts as tight at 1 or less free memory for this card.
            return GetAvailableMemory(data.GameState,data.ThisCard) <= 1; //Generous memory on change heuristic
        }

        [CardStrategyHint(CardTitle = "Surfer", PlayerAffected = For.Runner)]
        private bool SurferActionAllowed(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Allowed at up to 2 free memory, or whenever the action costs no click.
            return GetAvailableMemory(data.GameState, data.ThisCard) <= 2 //Generous memory on change heuristic
                || IsClicklessAction(data.GameState, data.AvailableActionModel); //We're not changing the resource between Paperclips charges (unlikely)
        }

        [CardStrategyHint(CardTitle = "Mayfly", PlayerAffected = For.Runner)]
        private bool MayflyUseAllowed(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Any one reason is enough: high run potential, another Mayfly in the Grip, losing the
            // game by doing nothing, or this card being due to move later to Grip, Stack or Heap.
            return IsRunPotentialHigh() //We're not making the rest
                   || data.GameState.GetGripForPlayOrInstall().Any(c => c.Info.Title == "Mayfly") //Another is coming from Grip
                   || IsInactionGoingToLoseTheGame(data.GameState, PlayerSide.Runner)
                   || IsCardMovingToZoneLater(data.GameState, data.ThisCard, new List<CardInstanceZoneType> {CardInstanceZoneType.Grip, CardInstanceZoneType.Stack, CardInstanceZoneType.Heap}); //We need it somewhere else and that place will be after this ability runs (when we shuffle Mayfly onto RnD)
        }

        [CardStrategyHint(CardTitle = "Mathematician", PlayerAffected = For.Corporation)]
        private CardInstance MathematicianCardChoice(CardChoiceForAbilityHintData data)
        {
            // The Archives-to-HQ helper chooses among the offered cards.
            return GetBestCardToMoveFromArchivesToHQ(data.GameState, data.CardInstances);
        }

        [CardStrategyHint(CardTitle = "Skulldigger", PlayerAffected = For.Both)]
        private bool SkulldiggerIceKnown(IcebreakerIceHintData data)
        {
            // Needs ice the Runner knows, and the icebreaker card and ice card in the hint data
            // must be the same instance.
            return IsCardKnownToRunner(data.IceCard)
                   && data.IcebreakerCard == data.IceCard; //Runner knows stats and can benefit below
        }

        [CardStrategyHint(CardTitle = "Skulldigger", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Downstream", PlayerAffected = For.Both)]
        private CardInstance TrashTargetChoice(CardChoiceForAbilityHintData data)
        {
            // Skulldigger and Downstream both rank the offered cards as trash targets from the
            // Corporation's side.
            return GetBestTrashChoice(data.GameState,data.CardInstances,PlayerSide.Corporation);
        }

        [CardStrategyHint(CardTitle = "Dino Mine", PlayerAffected = For.Corporation)]
        private AvailableActionModel DinoMineInstallChoice(AvailableActionsHintData data)
        {
            // Prefers installing from Archives, then from HQ, and otherwise takes the
            // pass-priority action.
            return GetBestInstallCorpFromZoneOrNull(data.GameState, data.AvailableActionModels, CardInstanceZoneType.Archives) ?? GetBestInstallCorpFromZoneOrNull(data.GameState, data.AvailableActionModels, CardInstanceZoneType.HQ) ??
                   data.AvailableActionModels.First(aam => aam.Type == PlayerActionType.PassPriority);
        }

        [CardStrategyHint(CardTitle = "Tomoko Isezaki", PlayerAffected = For.Both)]
        private bool TomokoIsezakiIceKnown(IcebreakerIceHintData data)
        {
            // Same test as Skulldigger: the ice must be known to the Runner and be the same
            // instance as the icebreaker card in the hint data.
            return IsCardKnownToRunner(data.IceCard)
                   && data.IcebreakerCard == data.IceCard; //Runner knows stats and can benefit
        }

        [CardStrategyHint(CardTitle = "Tomoko Isezaki", PlayerAffected = For.Corporation)]
        private AvailableActionModel TomokoIsezakiInstallChoice(AvailableActionsHintData data)
        {
            // Same order as Dino Mine: Archives first, then HQ, then pass priority.
            return GetBestInstallCorpFromZoneOrNull(data.GameState, data.AvailableActionModels, CardInstanceZoneType.Archives) ?? GetBestInstallCorpFromZoneOrNull(data.GameState, data.AvailableActionModels, CardInstanceZoneType.HQ) ??
                   data.AvailableActionModels.First(aam => aam.Type == PlayerActionType.PassPriority);
        }

        //Limited to projection of the bad data (both normal and elevated)
        [CardStrategyHint(CardTitle = "Corroder", PlayerAffected = For.Runner)]
        [CardStrategyHint(CardTitle = "Ghostray", PlayerAffected = For.Runner)]
        private List<int> CorroderSubroutinesToBreak(BreakSubroutinesHintData data)
        {
            List<int> ret = new List<int>();
            foreach (int sub in data.SubroutineIndices)
            {
                // Subroutine 0 is kept only if some card in Archives or HQ might, by the Runner's
                // knowledge, be ICE that the Corp can afford to rez.
                if (sub == 0 && data.GameState.Archives.Discard.Concat(data.GameState.HQ.Hand).Any(
                    c => mRunnerAiKnowledgeStream.GetPossibleCards(c, data.GameState).Keys.Any(isc =>
                                    isc.Info.Type == CardType.ICE
                                    && data.GameState.CanPayCosts(isc, data.GameState.GetRezCost(isc), SpendingType.Rez, PlayerSide.Corporation)))) //Consider breaking first sub if we aren't sure of censor existence
                {
                    ret.Add(0);
                    // The break stops index 0 from being added more than once.
                    break;
                }
            }
            // Every nonzero index follows in its original order. For example, indices [0,1,2] give
            // [0,1,2] when the condition holds and [1,2] when it does not.
            foreach (int sub in data.SubroutineIndices)
            {
                if (sub != 0)
                {
                    ret.Add(sub); //Don't break on first sub if we aren't sure of censor.
                }
            }
            return ret;
        }

        /// <summary>
        /// Useful when an installed agenda or hostile card has more than one advancement still
        /// missing, or when any installed card is useful for over-advancing. For example, a limit
        /// of 5 with 3 tokens gives 2 &gt; 1, so it counts.
        /// </summary>
        [CardStrategyHint(CardTitle = "Private Security Force", PlayerAffected = For.Corporation)]
        private bool PrivateSecurityForceUseful(CardSpecificHintData data)
        {
            //Not checking even for full confidence for agenda counters to facilitate discussions and experiments
            return data.GameState.GetInstalledCorpCards().Any(card => (card.Info.Type == CardType.Agenda || card.GetFinalSubtypes().Contains(Subtype.Hostile)) && GetAdvancementLimit(data.GameState, card) - card.AdvancementTokens > 1 //Is over-advanced agenda
                                                                                                    || IsCardUsefulFor(data.GameState,card,For.OverAdvance)); //Or can help us over-advance
        }

        [CardStrategyHint(CardTitle = "Master Analyst", PlayerAffected = For.Corporation)]
        private List<CardInstance> MasterAnalystCardChoice(CardChoiceForAbilityHintData data)
        {
            // Delegates to the HQ-to-R&D helper with the choice's own minimum and maximum counts.
            return GetBestCardsToMoveFromHQToRnD(data.GameState, data.CardInstances, true, data.MinToChoose, data.MaxToChoose);
        }

        [CardStrategyHint(CardTitle = "Corporate Grant", PlayerAffected = For.Corporation)]
        private bool CorporateGrantAllowed(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Only a scoring server qualifies, and even then only if no Manegarm Skunkworks sits
            // in its root.
            if (IsScoringServer(data.GameState, data.AvailableAction.Server)) //We really want to score
            {
                return !data.AvailableAction.Server.Root.Any(c =>
                    c.Info.Title == "Manegarm Skunkworks");
            }
            return false;
        }

        private bool SilverKnifeApproaching(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Reports whether the Runner is approaching the server where this card is the upgrade.
            return IsApproachingServerWithUpgrade(data.GameState, data.ThisCard);
        }

        [CardStrategyHint(CardTitle = "Gabriel Santiago: Consummate Professional", PlayerAffected = For.Corporation)]
        private int GabrielSantiagoChoice(SimpleChoiceForAbilityHintData data)
        {
            // Returns 2 when new trees are allowed and -1 otherwise.
            return AreNewTreesAllowed ? 2 : -1;
        }

        [CardStrategyHint(CardTitle = "Project Junebug", PlayerAffected = For.Corporation)]
        [CardStrategyHint(CardTitle = "Tenma Line", PlayerAffected = For.Corporation)]
        private List<CardInstance> ReturnToRnDCardChoice(CardChoiceForAbilityHintData data)
        {
            // The zone of the first offered card decides the source. An empty list gives null
            // here, matches neither branch and returns no cards.
            if (data.CardInstances.FirstOrDefault()?.Zone == CardInstanceZoneType.HQ)
            {
                // From HQ, the minimum is the smaller of 3 and the excess over maximum hand size,
                // with a maximum of 3. For example, a hand of 7 with a maximum of 5 must return at
                // least 2.
                return GetBestCardsToMoveFromHQToRnD(data.GameState, data.CardInstances, true,
                    Math.Min(3, data.GameState.HQ.Hand.Count - data.GameState.GetMaxHandSize(PlayerSide.Corporation)), 3);
            }
            
            if (data.CardInstances.FirstOrDefault()?.Zone == CardInstanceZoneType.Archives)
            {
                // From Archives, anywhere from 0 to 3 cards may be returned.
                return GetBestCardsToMoveFromArchivesToRnD(data.GameState, data.CardInstances, true, 0, 3, false);
            }

            return new List<CardInstance>();
        }

        [CardStrategyHint(CardTitle = "Viktor 1.0", PlayerAffected = For.Both)]
        private bool Viktor1KnownToRunner(CardSpecificHintData data)
        {
            // Only reports whether the Runner already knows this card.
            return IsCardKnownToRunner(data.ThisCard); //Known Vikto may be useful info for Viktor 2.0, Snare!, etc
        }

        [CardStrategyHint(CardTitle = "Clearinghouse", PlayerAffected = For.Corporation)]
        private CardInstance ClearinghouseTrashChoice(CardChoiceForAbilityHintData data)
        {
            // Ranked as a trash choice from the Corporation's side.
            return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Corporation);
        }

        [CardStrategyHint(CardTitle = "Anoetic Void", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Cassius Bones", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Cybernetics Division", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Genetic Resequencing", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Hellion Alpha Test", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Industrial Snooper", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Industry", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Internal E&S", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Leela Patel: Trained Pragmatist", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "NGO Front", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Protecting the Truth", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Shipment from MirrorMorph", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Shock!", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Snare!", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Viktor 1.0", PlayerAffected = For.Both)]
        [CardStrategyHint(CardTitle = "Viktor 2.0", PlayerAffected = For.Both)]
        private double RemoteDefenceValue(CardSpecificServerHintData data)
        {
            // Scores 0 unless this card sits in a scoring server, or the evaluated server is a
            // remote server with at least one ice.
            if (!IsScoringServer(data.GameState, data.ThisCard.Server) && (data.Server == null || !(data.Server is RemoteServer) || data.Server.Ice.Count <= 0))
                return 0;

            // Every title listed above gets the same defence value.
            return CorpStrategyParameters.AnoeticVoidDefenceValue;
        }

        [CardStrategyHint(CardTitle = "Vanity Project", PlayerAffected = For.Corporation)]
        private bool VanityProjectUseful(AvailableActionsActionSpecificForPurposesHintData data)
        {
            if (IsApproachingCriticalServerWithUpgrade(data.GameState, data.ThisCard)) //We are going to use it specifically
            {
                // When the Runner approaches the critical server with this upgrade, it is used
                // only if HQ holds at least two non-agenda cards.
                return data.GameState.HQ.Hand.Count(c => c.Info.Type != CardType.Agenda) >= 2;
            }
            return false;
        }
    }
}
