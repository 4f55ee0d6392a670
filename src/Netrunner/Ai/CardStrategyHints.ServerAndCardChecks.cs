/*
 * Answers the yes-or-no questions the AI asks about servers and cards. These include whether a run
 * targets a server worth defending, which remote should be used for scoring, whether ice is worth
 * rezzing given other rez costs, uniqueness and knowledge checks, and whether an icebreaker can
 * handle a piece of ice. Most checks combine run state from the timing engine with valuation
 * helpers from the rest of the partial class, such as GetRunServer,
 * GetServerCurrentProtectionValue and IsCardUsefulFor. Upgrade movement is tested by playing
 * actions on a copied game session, not the live one. Breaker compatibility shares the
 * CheckingCompatibility list as a re-entrancy guard, so every pair added to it must be removed
 * again.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;
using Random = System.Random;

namespace Netrunner.Ai
{
	/// <summary>The part of the AI dealing with basic questions like "Is this server good?" or "is it worth spending resources on this?".</summary>
	public partial class CardStrategyHints
	{
		/// <summary>
		/// A remote is critical when any root card is an Agenda, or, unless onlyConsiderAgendasHVT
		/// is set, has the Hostile subtype. HQ counts, and so does Archives when its backdoor
		/// chance is above the threshold. Any other server, including R&amp;D, returns false.
		/// </summary>
		private bool IsRunServerCritical(CGameState gameState, bool onlyConsiderAgendasHVT = false)
		{
			Server runServer = GetRunServer(gameState);
			
			if (runServer is RemoteServer)
			{
				return runServer!.Root.Any(card => card.Info.Type == CardType.Agenda || (onlyConsiderAgendasHVT == false && card.GetFinalSubtypes().Contains(Subtype.Hostile)));
			}

			// An empty HQ hand makes the check below return true, because Any over no cards is
			// false and is then negated.
			if (runServer is HQ || (runServer is Archives && GetChanceArchivesIsBackdoorToHQ(gameState) > CorpStrategyParameters.ArchivesBackdoorDangerThreshold))
			{
				// attached to HQ
				return !gameState.HQ.Hand.Any(card => (card.Info.Type != CardType.Agenda)); // Don't steal HQ stuff if untrashable cards in HQ
			}

			return false;
		}

		public bool IsApproachingAnyCriticalServer(CGameState gameState, bool onlyConsiderAgendasHVT = false)
		{
			// Approach is checked first, so the criticality test only runs during an approach.
			return IsApproachingAnyServer(gameState) && IsRunServerCritical(gameState, onlyConsiderAgendasHVT);
		}

		public bool IsApproachingSpecificServer(CGameState gameState, Server server)
		{
			return IsApproachingAnyServer(gameState) && GetRunServer(gameState) == server;
		}

		/// <summary>
		/// Returns true only if a full simulated sequence works: rez the upgrade if needed,
		/// activate the mover, pick the upgrade, and find targetServer among the offered servers. A
		/// null upgrade, or an upgrade already in targetServer, gives false.
		/// </summary>
		private bool CouldUpgradeBeMovedToServer(CGameState gameState, CardInstance upgradeCard, Server targetServer)
                {
                        if (upgradeCard == null)
			{
				return false;
			}

                        if (gameState.GetServerByCardInstance(upgradeCard) == targetServer)
			{
				return false;
			}

                        // Only the first active card that the hints mark as able to move a rezzed
                        // upgrade is tried.
                        CardInstance? upgradeMover = gameState.ActiveCardInstances.FirstOrDefault(c => IsCardUsefulFor(gameState, c, For.MoveRezzedUpgrade));
			if (upgradeMover != null)
			{
                                // The live session must be waiting on an action choice that offers
                                // either rezzing the upgrade or activating the mover. Any other
                                // state gives false.
                                if (gameState.HACK_GetGameSession().GetCurrentRequest() is AvailableActionsRequest aaRequest &&
                                    aaRequest.Actions.Any(aam => (aam.Type == PlayerActionType.Rez && aam.Card1Id == upgradeCard.InstanceID) ||
                                                                 (aam.Type == PlayerActionType.Activate && aam.Card1Id == upgradeMover.InstanceID)))
				{
                                        // Every SubmitResponse below goes to this copy, so the
                                        // real game state is not advanced by the check.
                                        GameSession gameSession = gameState.HACK_GetGameSession().CreateCopy();
                                        if (!upgradeCard.IsRezzed)
					{
                                                // If no rez action is offered, the sequence still
                                                // goes on to activate the mover while the upgrade
                                                // remains unrezzed.
                                                AvailableActionModel? aam = aaRequest.Actions.FirstOrDefault(aam => (aam.Type == PlayerActionType.Rez && aam.Card1Id == upgradeCard.InstanceID));
						if (aam != null)
                                                        gameSession.SubmitResponse(new AvailableActionsResponse
							{
								ChosenAction = aam
							}, true);
					}

                                        if (gameSession.GetCurrentRequest() != null && gameSession.GetCurrentRequest() is AvailableActionsRequest aaRequest0)
					{
                                                // The upgrade is looked up by id in the simulated
                                                // session's state, so the id compared with the
                                                // chooser's options comes from that state.
                                                CardInstance upgradeOnTarget = gameSession.GameState.GetInstanceFromId(upgradeCard.InstanceID);
                                                AvailableActionModel? aam = aaRequest0.Actions.FirstOrDefault(aam => (aam.Type == PlayerActionType.Activate && aam.Card1Id == upgradeMover.InstanceID));
						if (aam != null)
						{
                                                        gameSession.SubmitResponse(new AvailableActionsResponse
							{
								ChosenAction = aam
							}, true);
                                                        // Only a request to choose exactly one card that
                                                        // lists the upgrade is followed. Any other request
                                                        // shape falls through to false.
                                                        if (gameSession.GetCurrentRequest() != null && gameSession.GetCurrentRequest() is ChooseCardsRequest ccRequest &&
                                                            ccRequest.MinToChoose == 1 && ccRequest.MaxToChoose == 1 && ccRequest.OptionIds.Contains(upgradeOnTarget.InstanceID))
							{
                                                                gameSession.SubmitResponse(new ChooseCardsResponse
								{
									ChosenCards = new List<int>
									{
                                                                                upgradeOnTarget.InstanceID
									}
								}, true);
                                                                if (gameSession.GetCurrentRequest() != null && gameSession.GetCurrentRequest() is SelectServerRequest selRequest)
								{
									return selRequest.OptionIds.Contains(targetServer.InstanceID);
								}
							}
						}
					}
				}
			}

			return false;
		}
		
		public bool IsApproachingServerWithUpgrade(CGameState gameState, CardInstance upgradeCard)
		{
			if (!IsApproachingAnyServer(gameState))
				return false;

			Server runServer = GetRunServer(gameState);
			
			// True if the upgrade is already in the run's server, or if the simulation shows it
			// could be moved there.
			return (runServer == gameState.GetServerByCardInstance(upgradeCard) || CouldUpgradeBeMovedToServer(gameState, upgradeCard, runServer));
		}
		
		public bool IsApproachingCriticalServerWithUpgrade(CGameState gameState, CardInstance upgradeCard)
		{
			// Criticality uses the default flag, so Hostile remote cards count. The approach
			// itself is checked inside IsApproachingServerWithUpgrade.
			if (!IsRunServerCritical(gameState))
				return false;

			return IsApproachingServerWithUpgrade(gameState, upgradeCard);
		}
		
		public bool IsIcebreakerWithLimitedStrength(CGameState gameState, CardInstance breakerCard)
		{
			if (breakerCard == null)
			{
				return false;
			}

			// Limited strength is decided entirely by the For.LimitedStrength hint on the card.
			if (IsCardUsefulFor(gameState, breakerCard, For.LimitedStrength))
				return true;
			return false;
		}

		public bool IsServerProtectionWeak(CGameState gameState, Server server, PlayerSide askingPlayer)
		{
			if (askingPlayer != PlayerSide.Corporation)
			{
				throw new NotImplementedException("For Corp use only");
			}

			if (server == null)
			{
				throw new NotImplementedException("null server not handled");
			}

			// Protection is weak when it is below the Runner's base credit pool scaled by
			// CreditPoolAsAttackPotential. For example, a factor of 0.5 and a pool of 10 mark any
			// value under 5 as weak.
			return GetServerCurrentProtectionValue(gameState, server) < (CorpStrategyParameters.CreditPoolAsAttackPotential * gameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner)); 
		}

		public bool IsScoringServer(CGameState gameState, Server server)
		{
			if (server == null)
				return false;
			// The first root card that is a scoring upgrade, an Agenda or an Ambush card makes the
			// remote a scoring server at once. Otherwise the remote must out-protect the central
			// route and be the first free protected remote.
			if (server is RemoteServer)	// Only score in a remote for now.
			{
				foreach (CardInstance rootCard in server.Root)
				{
					if (IsScoringUpgrade(gameState, rootCard, server))
						return true;
					if (rootCard.Info.Type == CardType.Agenda)
						return true;
					if (rootCard.GetFinalSubtypes().Contains(Subtype.Ambush))
						return true;
				}

				double remoteProtection = GetServerCurrentProtectionValue(gameState, server);
				double hqProtection = GetServerCurrentProtectionValue(gameState, gameState.HQ);
				// During a run on HQ, HQ's effective protection is reduced by the value of its
				// contents.
				if (gameState.HACK_GetTimingEngine().GetRunState() != RunState.None && gameState.CurrentServer == gameState.HQ)
				{
					hqProtection -= GetServerContentsValue(gameState, gameState.HQ);
				}
				double archivesProtection = GetServerCurrentProtectionValue(gameState, gameState.Archives);
				// Archives becomes HQ's weak point if it is less protected than HQ scaled by the
				// backdoor chance. With HQ at 6 and a chance of 0.5, an Archives value of 2 is
				// under 3 and replaces it.
				if (archivesProtection < hqProtection * GetChanceArchivesIsBackdoorToHQ(gameState))
				{
					hqProtection = archivesProtection;
				}
				// When the high-value targets in hand exceed the maximum hand size minus one,
				// Archives protection is used outright, overriding the earlier adjustments. With a
				// maximum of 5, this happens at 5 targets.
				if (GetCountHighValueTargetsInHand(gameState) > gameState.GetMaxHandSize(PlayerSide.Corporation) - 1)
				{
					hqProtection = GetServerCurrentProtectionValue(gameState, gameState.Archives);
				}
				// Equal protection passes, so a remote only has to match the central route.
				if (remoteProtection < hqProtection)
				{
					return false;
				}

				// Remotes already holding a scoring upgrade are excluded. Only the first of the
				// rest qualifies, so the order from GetEmptyProtectedRemotes picks a single
				// server.
				List<RemoteServer> availableRemotes = GetEmptyProtectedRemotes(gameState).Where(
					s => s.Root.Where(c => c.Info.Type == CardType.Upgrade).Any(c => IsScoringUpgrade(gameState, c, s)) == false).ToList();

				if (availableRemotes.Count > 0 && server == availableRemotes[0])
				{
					return true;
				}
			}

			return false;
		}

		public bool IsEmptyServer(CGameState gameState, Server server)
		{
			// A null server counts as empty. Ice is never examined, so a remote with ice but no
			// root cards is empty.
			if (server == null)
				return true;
			if (server.Root.Count > 0)
			{
				// A lone obsolete root card still counts as empty. Two or more root cards never
				// do, even if all are obsolete.
				if (server.Root.Count == 1 && IsInstalledCardObsolete(gameState, server.Root[0]))
					return true;
				return false;
			}
			
			// For central servers, the cards held in the server count as well as the root.
			if (server is CentralServer && server.GetCardsInServer().Count > 0)
			{
				return false;
			}

			return true;
		}

		public bool IsReservedServer(CGameState gameState, Server server)
		{
			// A null server ends up false, because it is empty and IsScoringServer rejects null.
			if (!IsEmptyServer(gameState, server)) // has stuff in it
			{
				return true;
			}
			else if (IsScoringServer(gameState, server))
			{
				// An empty server can still have root cards here when its only card is obsolete.
				// An empty scoring server is also kept reserved while any high-value target is in
				// hand.
				if (server.Root.Count > 0 || GetCountHighValueTargetsInHand(gameState) > 0)
				{
					return true;
				}
			}
			return false;
		}
		

		/// <summary>
		/// Starts as worth rezzing and turns false if any comparison shows the credits are better
		/// kept. It is never turned back to true. Ice picked as the ambush candidate is always
		/// refused, whatever the cost comparisons show.
		/// </summary>
		public bool IsIceWorthRezzing(CGameState gameState, CardInstance iceCard, Server iceServer, Action<string> logFunc = null)
		{
			bool iceWorthRezzing = true;
            Costs iceCost = gameState.GetRezCost(iceCard);
			int iceCardServerValue = GetServerValue(gameState, iceServer);
			List<CardComparisonData> unrezzedIceToCompare = new List<CardComparisonData>();
			if (iceServer != null)
			{
				// Collects unrezzed ice at lower indexes in the same server. A position of 0 adds
				// nothing.
				for (int i = GetIcePositionInServer(iceCard, iceServer) - 1; i > -1; --i)
				{
					if (iceServer.Ice[i].IsRezzed == false)
					{
						unrezzedIceToCompare.Add(new CardComparisonData(iceServer.Ice[i], iceServer, gameState.GetRezCost(iceServer.Ice[i]), iceCardServerValue));
					}
				}
			}
			// Ice in other servers competes for the credits only while the Runner has clicks left.
			// Otherwise only same-server ice and upgrades are compared.
			if (gameState.GetRemainingClicks(PlayerSide.Runner) > 0)
			{
				List<Server> otherServers = new List<Server>();
				if (gameState.Archives != iceServer)
				{
					otherServers.Add(gameState.Archives);
				}
				if (gameState.RnD != iceServer)
				{
					otherServers.Add(gameState.RnD);
				}
				if (gameState.HQ != iceServer)
				{
					otherServers.Add(gameState.HQ);
				}
				foreach (Server server in gameState.RemoteServers)
				{
					if (server != iceServer)
					{
						otherServers.Add(server);
					}
				}

				foreach (Server server in otherServers)
				{
					int serverValue = GetServerValue(gameState, server);
					foreach (CardInstance serverIce in server.Ice)
					{
						if (serverIce.IsRezzed == false)
						{
							unrezzedIceToCompare.Add(new CardComparisonData(serverIce, server, gameState.GetRezCost(serverIce), serverValue));
						}
					}
				}
			}

			// Computed once and reused as the baseline for every comparison below.
			double iceValueInThisServer = GetCardProtectionValue(gameState, iceCard, iceServer);
			
			// Figure out if it's worth saving it for something else?
			foreach (CardComparisonData otherIce in unrezzedIceToCompare)
			{
				CardInstance otherCard = otherIce.Card;
				Server otherServer = otherIce.Server;
				Costs otherCost = otherIce.Cost;
				int iceComparisonServerValue = otherIce.Value;

				// A competitor matters only if it is affordable alone but not together with this
				// ice. The combined check passes a null card because the total is not tied to one
				// card.
				if (gameState.CanPayCosts(otherCard, otherCost, SpendingType.Rez, PlayerSide.Corporation, null))
				{
					// Costs can be paid directly
					if (gameState.CanPayCosts(null, Costs.Combine(iceCost, otherCost), SpendingType.Rez, PlayerSide.Corporation, null) == false)
					{
						// Can pay otherCost on otherIce but with iceCost too, then we can't...
						if ((iceComparisonServerValue > iceCardServerValue) || ((iceComparisonServerValue == iceCardServerValue) && (GetCardProtectionValue(gameState, otherCard, iceServer) > iceValueInThisServer)))
						{
							// Unless we save, it to rez otherIce
							if (logFunc != null)
							{
								logFunc($"Rez cost not worth it, need to save it for {otherCard.Info.Title} in {otherServer}");
							}
							iceWorthRezzing = false;
							// This continue sits at the end of the loop body, so a single losing
							// comparison does not stop the others from logging.
							continue;
						}
						else
						{
							if (logFunc != null)
							{
								logFunc($"Rez {iceCard} is better than {otherCard.Info.Title} in {otherServer}");
							}
						}
					}
				}
			}

			// Figure out if it's worth saving it for something else?
			List<CardInstance> rootCardsInServer = new List<CardInstance>();
			if (iceServer != null)
			{
				// Only unrezzed upgrades in this server's root that can be paid for alone are
				// compared.
				rootCardsInServer = iceServer.Root.Where(rootCard => (rootCard.IsRezzed == false) && (rootCard.Info.Type == CardType.Upgrade) && (gameState.CanPayCosts(rootCard, gameState.GetRezCost(rootCard), SpendingType.Rez, PlayerSide.Corporation, null))).ToList();
			}

			foreach (CardInstance otherRootCard in rootCardsInServer)
			{
				if (GetCardProtectionValue(gameState, otherRootCard, iceServer) > iceValueInThisServer)
				{
					// An upgrade that protects more only blocks the rez when both rez costs cannot
					// be paid together.
					if (gameState.CanPayCosts(otherRootCard, Costs.Combine(iceCost, gameState.GetRezCost(otherRootCard)), SpendingType.Rez, PlayerSide.Corporation, null) == false)
					{
						if (logFunc != null)
						{
							logFunc($"Rez cost not worth it, need to save it for {otherRootCard.Info.Title} in this server");
						}
						iceWorthRezzing = false;
					}
					else
					{
						if (logFunc != null)
						{
							logFunc($"Rez {iceCard} is better than {otherRootCard.Info.Title} in this server");
						}
					}
				}
			}
			
			// This check runs last and overrides the result computed above.
			if (GetBestIceToLeaveUnrezzedForAmbush(gameState, iceServer, logFunc) == iceCard)
			{
				return false;
			}
			return iceWorthRezzing;
		}

		public static bool IsUniqueCopyAlreadyInstalled(CGameState gameState, CardInstance card)
		{
			if (card.Info.IsUnique == false)
			{
				return false;
			}
			// The card's own side picks which installed list is searched. The card itself is
			// skipped by reference, so only a second copy counts.
			foreach (CardInstance otherCard in card.Info.Side == PlayerSide.Runner ? gameState.GetInstalledRunnerCards() : gameState.GetInstalledCorpCards())
			{
				if (otherCard != card && otherCard.Info.Title == card.Info.Title)
				{
					return true;
				}
			}
			return false;		
		}
		
		public static bool IsUniqueCopyAlreadyRezzed(CGameState gameState, CardInstance card)
		{
			if (card.Info.IsUnique == false)
			{
				return false;
			}
			// Only installed Corp cards are searched, whatever side the card is on.
			foreach (CardInstance otherCard in gameState.GetInstalledCorpCards())
			{
				if (otherCard != card && otherCard.IsRezzed && otherCard.Info.Title == card.Info.Title)
				{
					return true;
				}
			}
			return false;
		}

		public static bool IsUniqueAndCopyInstalled(CGameState gameState, string cardTitle)
		{
			// A single installed unique card with this title is enough; a second copy is not
			// required.
			foreach (CardInstance card in gameState.GetInstalledCards())
			{
				if (card.Info.Title == cardTitle && card.Info.IsUnique)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsCardKnownToRunner(CardInstance card)
		{
			return mRunnerAiKnowledgeStream.IsCardKnown(card);
		}
		
		public bool IsCardKnownToCorp(CardInstance card)
		{
			return mCorpAiKnowledgeStream.IsCardKnown(card);
		}
		
		public bool IsServerProtectionKnownToRunner(Server server)
		{
			// Any unknown ice means the Runner's picture of the protection is incomplete.
			foreach (CardInstance ice in server.Ice)
			{
				if (IsCardKnownToRunner(ice) == false)
				{
					return false;
				}
			}

			// At most one unknown root card is tolerated, and only if Asset or Agenda is among its
			// possible types.
			int unknownCount = 0;
			foreach (CardInstance root in server.Root)
			{
				if (IsCardKnownToRunner(root) == false)
				{
					++unknownCount;
					if (unknownCount > 1)
					{
						return false;
					}
					
					// Any key in the probability map counts, whatever its probability.
					if (mRunnerAiKnowledgeStream.GetCardTypeProbabilities(root).Keys.None(ct => (ct == CardType.Asset || ct == CardType.Agenda)))
					{
						// Can't trash this card without installing and ruining the estimate
						return false;
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// Looks for a planned move of the card into one of possibleZones in two places: the
		/// ability linked to the current run's ability source, and every delayed trigger. A null or
		/// empty possibleCauses list accepts every trigger. The first predicted movement returns
		/// true.
		/// </summary>
		public static bool IsCardMovingToZoneLater(CGameState gameState, CardInstance cardInstance, List<CardInstanceZoneType> possibleZones, List<EventTrigger>? possibleCauses = null)
		{
			TimingEngine timingEngine = gameState.HACK_GetTimingEngine();
			// If the top run structure is not a Run, this is null. The linked-ability check is
			// then skipped, and delayed triggers get a null SubjectRun.
			Run? currentRun = timingEngine.GetTopRunStructureOrNull() as Run;

			// Currently retrieved abilities. Abilities that care about the data for when the ability was triggered (e.g. saving a card or zone move event)
			// will need this to get the information.
			if (currentRun?.AbilitySource?.Ability?.AbilityLinkedToThis != null)
			{
				Ability linkedAbility = currentRun.AbilitySource.Ability.AbilityLinkedToThis;

				if (possibleCauses == null || possibleCauses.Count == 0 || linkedAbility.Triggers.Any(t => possibleCauses.Contains(t)))
				{
					AbilityInvocationData abilityInvocationData = new AbilityInvocationData(gameState, timingEngine)
					{
						SourceCard = currentRun.AbilitySource.Data.SourceCard,
						SourceAbility = linkedAbility,
						// Normally, the trigger data would be causing the queuing of the effect and need to
						// be at resolution. For the currently queued abilities, we already have all the information we need
						// so we just don't do that and let the trigger data expire.
						TriggerParameters = new TriggerParameters { SubjectRun = currentRun, TriggerType = linkedAbility.Triggers.FirstOrDefault() },
					};
				
					foreach (InstructionDefinition definition in linkedAbility.Instructions)
					{
						// Effects are only predicted, so the game state is not changed by this
						// check.
						RulesEffect[] effects = timingEngine.PredictInstructionEffects(definition, abilityInvocationData);
						
						if (CheckEffectsForMovement(cardInstance, possibleZones, null, effects))
						{
							return true;
						}
					}
				}
			}

			// Delayed triggers are filtered by cause the same way as the linked ability. Each one
			// gets its own invocation data built from its creation data.
			foreach (Ability delayedAbility in gameState.DelayedTriggers)
			{
				if (possibleCauses != null && possibleCauses.Count > 0)
				{
					if (delayedAbility.Triggers.Any(t => possibleCauses.Contains(t)) == false)
					{
						continue;
					}
				}
				
				AbilityInvocationData abilityInvocationData = new AbilityInvocationData(gameState, timingEngine)
				{
					SourceCard = delayedAbility.DelayedTriggerCreationData.SourceCard,
					SourceAbility = delayedAbility,
					// Normally, the trigger data would be causing the queuing of the effect and need to
					// be at resolution. For the currently queued abilities, we already have all the information we need
					// so we just don't do that and let the trigger data expire.
					TriggerParameters = new TriggerParameters { SubjectRun = currentRun, TriggerType = delayedAbility.Triggers.FirstOrDefault() },
				};

				foreach (InstructionDefinition definition in delayedAbility.Instructions)
				{
					RulesEffect[] effects = timingEngine.PredictInstructionEffects(definition, abilityInvocationData);
						
					if (CheckEffectsForMovement(cardInstance, possibleZones, null, effects))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		public static bool IsCardWithNonCreditRezCost(CGameState gameState, CardInstance card)
		{
			if (card == null)
			{
				throw new Exception("Don't call this function with null CardInstance");
			}
			// Only the effect costs of the rez cost are inspected, so credit costs never make this
			// true. A null list and an empty list both give false.
			List<Costs.EffectCost> nonMonetaryCosts = gameState.GetRezCost(card).EffectCosts;
			if (nonMonetaryCosts == null)
			{
				return false;
			}
			if (nonMonetaryCosts.Count > 0)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// A subtype heuristic used when no hint decides. Only cards with the Icebreaker subtype
		/// can match. An icebreaker that is not a Decoder, Killer or Fracter, or has more extra
		/// subtypes than these branches handle, is accepted.
		/// </summary>
		private bool IsProbablyCompatibleBreakerForIce(CGameState gameState, CardInstance breakerCard, CardInstance iceCard, PlayerSide checkingPlayer = PlayerSide.Runner)
		{
			// Runner doesn't know if this ice is compatible, so no breakers active are compatible
			if (checkingPlayer == PlayerSide.Runner && breakerCard.GetFinalSubtypes().Contains(Subtype.AI) == false && IsCardKnownToRunner(iceCard) == false)
			{
				return false;
			}
			
			List<Subtype> breakerSubs = breakerCard.GetFinalSubtypes();
			if (breakerSubs.Contains(Subtype.Icebreaker))
			{
				List<Subtype> iceSubs = iceCard.GetFinalSubtypes();
				// Decoder is tested before Killer and Fracter, so a Decoder Killer is handled in
				// this branch.
				if (breakerSubs.Contains(Subtype.Decoder))
				{
					// This is the number of subtypes beyond Icebreaker and the breaker class. For
					// example, Icebreaker, Decoder, Fracter gives 1 and accepts a Code Gate or a
					// Barrier.
					int subsNeeded = breakerSubs.Count - 2;
					if ((subsNeeded == 0) || (subsNeeded == 1 && (breakerSubs.Contains(Subtype.Cloud) || breakerSubs.Contains(Subtype.Weapon))))
					{
						if (iceSubs.Contains(Subtype.CodeGate) == false)
						{
							return false;
						}
					}
					else if (subsNeeded == 1 && breakerSubs.Contains(Subtype.Fracter))
					{
						if (iceSubs.Contains(Subtype.CodeGate) == false && iceSubs.Contains(Subtype.Barrier) == false)
						{
							return false;
						}
					}
					else if (subsNeeded == 1 && breakerSubs.Contains(Subtype.Killer))
					{
						if (iceSubs.Contains(Subtype.Sentry) == false && iceSubs.Contains(Subtype.CodeGate) == false)
						{
							return false;
						}
					}
				}
				else if (breakerSubs.Contains(Subtype.Killer))
				{
					int subsNeeded = breakerSubs.Count - 2;
					if ((subsNeeded == 0) || (subsNeeded == 1 && (breakerSubs.Contains(Subtype.Cloud) || breakerSubs.Contains(Subtype.Virus) || breakerSubs.Contains(Subtype.Weapon))))
					{
						if (iceSubs.Contains(Subtype.Sentry) == false)
						{
							return false;
						}
					}
					else if (subsNeeded == 1 && breakerSubs.Contains(Subtype.Fracter))
					{
						if (iceSubs.Contains(Subtype.Barrier) == false && iceSubs.Contains(Subtype.Sentry) == false)
						{
							return false;
						}
					}
					else if (subsNeeded == 1 && breakerSubs.Contains(Subtype.Trojan))
					{
						// A Trojan Killer matches only a Barrier that is also its host.
						if (iceSubs.Contains(Subtype.Barrier) == false || breakerCard.HostParent != iceCard)	// Not probably a match for Engolo
						{
							return false;
						}
					}
				}
				else if (breakerSubs.Contains(Subtype.Fracter))
				{
					// A plain Fracter gives 0 and needs a Barrier. Fracters with one unlisted
					// extra subtype fall through to true.
					int subsNeeded = breakerSubs.Count - 2;
					if ((subsNeeded == 0) || (subsNeeded == 1 && (breakerSubs.Contains(Subtype.Cloud) || breakerSubs.Contains(Subtype.Virus) || breakerSubs.Contains(Subtype.Weapon))))
					{
						if (iceSubs.Contains(Subtype.Barrier) == false)
						{
							return false;
						}
					}
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Holds the breaker and ice pairs currently being evaluated. The null-forgiving operator
		/// asserts that the backing value exists.
		/// </summary>
		private List<(CardInstance, CardInstance)> CheckingCompatibility => _checkingCompatibility.Value!;

		public bool IsCompatibleBreakerForIce(CGameState gameState, CardInstance breakerCard, CardInstance iceCard, PlayerSide checkingPlayer = PlayerSide.Runner)
		{
			bool result = false;
			
			List<Ability> subroutines = iceCard.GetFinalSubroutines();
			List<StateEffect> stateEffects = gameState.GetStateEffects();
			// A state effect that forbids breaking any one subroutine rules the breaker out before
			// hints are consulted.
			foreach (Ability sub in subroutines)
			{
				if (stateEffects.Any(effect => effect.ProhibitSubroutineBreak(iceCard, breakerCard, sub)))
				{
					return false;
				}
			}
			
			// A nested call for a pair already being checked returns false, which stops hint
			// evaluation from recursing on the same pair forever.
			if (CheckingCompatibility.Contains((breakerCard, iceCard)))
			{
				return false;
			}
			
			CheckingCompatibility.Add((breakerCard, iceCard));

			IcebreakerIceHintData data = new(gameState, breakerCard, iceCard);
			
			List<HintResult> results = GetHintResults(data, For.CompatibleIcebreaker);
			// A single hint answer decides the result. More than one answer throws, and no answer
			// falls back to the subtype heuristic.
			if (results.Count > 1)
				throw new NotImplementedException(
					"No way to handle multiple hints when single value expected");
			
			if (results.Count == 1)
				result = results[0].BooleanValue;
			else
				result = IsProbablyCompatibleBreakerForIce(gameState, breakerCard, iceCard, checkingPlayer);
				
			// Removing the pair lets later, non-nested queries for it run normally.
			CheckingCompatibility.Remove((breakerCard, iceCard));
			return result;
		}
		
		public bool IsCompatibleBreakerInstalled(CGameState gameState, CardInstance iceCard, List<CardInstance>? icebreakersToIgnore = null, PlayerSide checkingPlayer = PlayerSide.Runner)
		{
			if (icebreakersToIgnore == null)
				icebreakersToIgnore = new List<CardInstance>();

			// Only active installed Runner cards that are not in icebreakersToIgnore are tried.
			// The first match wins.
			foreach (CardInstance breakerCard in gameState.GetInstalledRunnerCards())
			{
				if (breakerCard.IsActive && icebreakersToIgnore.Contains(breakerCard) == false && IsCompatibleBreakerForIce(gameState, breakerCard, iceCard, checkingPlayer))
				{
					return true;
				}
			}

			// When the Runner knows the ice, the ice itself is also tried in the breaker role.
			if (IsCardKnownToRunner(iceCard) && IsCompatibleBreakerForIce(gameState, iceCard, iceCard, checkingPlayer))
			{
				return true;
			}

			return false;
		}


		public bool IsRunnerCreditPoolLow(CGameState gameState)
		{
			// The credit pool is low when IsSufficientEconomy, called for the Runner with true and
			// 0, reports false.
			return IsSufficientEconomy(gameState, PlayerSide.Runner, true, 0) == false;
		}
		
		public bool IsRunPotentialHigh()
		{
			// The threshold is strict, so a potential of exactly 1.5 is not high.
			return RunPlanning.Potential > 1.5;
		}

		/// <summary>
		/// Any run state other than None counts as being mid-run.
		/// </summary>
		public bool IsMidRun(CGameState gameState) => gameState.HACK_GetTimingEngine()
			.GetRunState() != RunState.None;
	}
}
