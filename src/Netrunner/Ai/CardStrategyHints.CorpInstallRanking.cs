/*
 * Ranks the Corporation's legal install actions into labelled priority bands and supplies helpers
 * for access-trash decisions, action costs, rebuilding actions from models, ice queries and reveal
 * ordering. GetRankedCorpInstallOptions filters the install actions and then appends candidates in
 * a fixed order of stages: simulated fast advance, an HVT pushed out of HQ during a run, assets,
 * protection ice, an upgrade, HVTs into scoring servers, and ice for a new server. Every exit goes
 * through a local check that the labels are non-decreasing, and the list is cut to the limit. The
 * model-to-action helpers resolve the model's ids against a given game state and its timing
 * engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;

namespace Netrunner.Ai
{
	public partial class CardStrategyHints
	{
		/// <summary>
		/// Each stage appends to rankedOptions and returns early once the count reaches limit, so
		/// later stages are skipped. The ActionPriorityLabel order must follow the stage order, or
		/// ProcessAndReturn throws. logFunc may be null because every call to it uses ?.Invoke.
		/// </summary>
		public List<LabelledAction> GetRankedCorpInstallOptions(CGameState gameState, List<AvailableActionModel> legalOptions, RankedInstallFlags rankedInstallFlags = default, int limit = int.MaxValue, Action<string> logFunc = null)
		{
			var rankedOptions = new List<LabelledAction>();

			// Collects the IDs of servers that already hold a Region card in their root, so that a
			// second Region card is not offered into them.
			var serversWithRegionsIDs = gameState.Servers
				.Where(s => s.Root.Any(c => c.GetFinalSubtypes().Contains(Subtype.Region)))
				.Select(s => s.InstanceID).ToList();

			// Keeps only InstallCorp actions. An action is dropped only when both its target
			// server already has a Region and the card being installed is also a Region.
			var installActions = legalOptions
				.Where(aam => aam.Type == PlayerActionType.InstallCorp
				              && (!serversWithRegionsIDs.Contains(aam.ServerId)
					              || !gameState.GetInstanceFromId(aam.Card1Id).GetFinalSubtypes()
					              .Contains(Subtype.Region))
				)
				.ToList();

			// With no install actions left, the empty list is returned and no later stage runs.
			if (installActions.Count < 1)
			{
				//mulligan choice perhaps
				return rankedOptions;
			}

			// The first entry is treated as the strongest empty protected remote. When there is
			// none, the ID falls back to -1 for the ServerId comparisons below.
			var emptyProtectedRemotes = GetEmptyProtectedRemotes(gameState);
			var strongestEmptyProtectedServer = emptyProtectedRemotes.FirstOrDefault();
			var strongestEmptyRemoteId = strongestEmptyProtectedServer?.InstanceID ?? -1;

			// True when at least two effective clicks remain for the Corporation.
			bool hasSpareClicks = GetEffectiveRemainingClicks(gameState, PlayerSide.Corporation) > 1;
			// True only while it is the Runner's turn and the Runner has no clicks left.
			bool runnerOutOfClicks = gameState.GetActivePlayer() == PlayerSide.Runner &&
			                   gameState.GetRemainingClicks(PlayerSide.Runner) < 1;

			// The fast-advance search runs only if at least one install action is for a card that
			// is not ICE.
			if (installActions.Any(aam => gameState.GetInstanceFromId(aam.Card1Id).Info.Type != CardType.ICE))
			{
				// Skips the server currently being run on, if any. A null CurrentServer lets the
				// first empty protected remote through.
				var emptyServer = emptyProtectedRemotes.FirstOrDefault(s =>
					gameState.CurrentServer == null || gameState.CurrentServer != s);
				// -1 when no suitable remote exists, so the title search below only matches
				// actions whose ServerId is -1.
				var fastAdvanceServer = emptyServer != null ? emptyServer.InstanceID : -1;

				// When the Runner is out of clicks, the scoring search looks one turn further
				// ahead.
				int turnsToLookAhead = 0;
				if (runnerOutOfClicks)
				{
					turnsToLookAhead += 1;
				}

				// Fast advance is tried only if no score, trash or kill response exists yet in the
				// real state, and either the Corporation has spare clicks or the Runner is out of
				// clicks.
				if (GetBestScoreTrashKillResponseOrNull(gameState, turnsToLookAhead, null, null) == null && (hasSpareClicks || runnerOutOfClicks))
				{
					// Simulates one action per distinct title, because copies of the same card
					// would give the same result.
					var distinctTitles = installActions
						.Where(aam => aam.ServerId == fastAdvanceServer)
						.Select(aam => gameState.GetInstanceFromId(aam.Card1Id).Info.Title)
						.Distinct()
						.ToList();
					foreach (var distinctTitle in distinctTitles)
					{
						var fastAdvanceAction = installActions
							.First(aam => aam.ServerId == fastAdvanceServer &&
							              gameState.GetInstanceFromId(aam.Card1Id).Info.Title == distinctTitle);
						var response =
							new AvailableActionsResponse() {ChosenAction = fastAdvanceAction};

						// Only actions the pending request would accept are simulated, so
						// SubmitResponse on the copy does not get a response it cannot take.
						if (gameState.HACK_GetGameSession().GetCurrentRequest()
							.IsSatisfiedBy(response, gameState.HACK_GetGameSession()))
						{
							// The install is applied to a copied session, which leaves the live
							// game state as it was. If the copy then offers a scoring response,
							// the install counts as a fast advance.
							var copy = gameState.HACK_GetGameSession().CreateCopy();
							CGameState fastAdvanceState = copy.GameState;
							fastAdvanceState.HACK_GetGameSession().SubmitResponse(response, true);

							if (GetBestScoreTrashKillResponseOrNull(fastAdvanceState, turnsToLookAhead, fastAdvanceAction, null) != null)
							{
								rankedOptions.Add(new LabelledAction(fastAdvanceAction,
									ActionPriorityLabel.InstallFastAdvance, "Fast advance"));
								if (rankedOptions.Count >= limit)
								{
									return ProcessAndReturn(rankedOptions, limit);
								}
							}
						}
					}
				}
			}

			// Applies only while a run is in progress and its current server is HQ.
			if (gameState.HACK_GetTimingEngine().GetRunState() != RunState.None &&
			    gameState.CurrentServer == gameState.HQ)
			{
				// Triggers when high-value targets make up all but at most one card of HQ. For
				// example, a 4-card hand with 3 HVTs gives 3 >= 3, and the HVT with the most
				// agenda points is moved into the strongest empty protected remote.
				if (GetCountHighValueTargetsInHand(gameState) >= gameState.HQ.Hand.Count - 1)
				{
					//push highest value target we have
					var hvtAction = installActions
						.Where(lo => lo.ServerId == strongestEmptyRemoteId
						             && IsHighValueTarget(gameState, gameState.GetInstanceFromId(lo.Card1Id))
						             && gameState.HQ.Hand.Contains(gameState.GetInstanceFromId(lo.Card1Id)))
						.OrderByDescending(lo => gameState.GetInstanceFromId(lo.Card1Id).Info.AgendaPoints).FirstOrDefault();
					if (hvtAction != null)
					{
						rankedOptions.Add(new LabelledAction(hvtAction,
							ActionPriorityLabel.InstallHVTOutOfDanger, "HVT out of danger"));
						if (rankedOptions.Count >= limit)
						{
							return ProcessAndReturn(rankedOptions, limit);
						}
					}
				}
			}

			// PriorityOnly skips the asset stage. Inhibit still allows it when the strongest empty
			// protected server already has ice.
			if (!rankedInstallFlags.PriorityOnly)
			{
				if (!rankedInstallFlags.Inhibit || (strongestEmptyProtectedServer != null && strongestEmptyProtectedServer.Ice.Count > 0))
				{
					// assets
					var assetInstallOptions = new List<AvailableActionModel>();
					// Only assets aimed at the strongest empty protected remote are considered,
					// and a unique card with a copy already installed is excluded.
					foreach (var installAction in installActions)
					{
						if (installAction.ServerId == strongestEmptyRemoteId)
						{
							var installCard = gameState.GetInstanceFromId(installAction.Card1Id);
							if (installCard.Info.Type == CardType.Asset)
							{
								if (!IsUniqueAndCopyInstalled(gameState, installCard.Info.Title))
								{
									assetInstallOptions.Add(installAction);
								}
							}
						}
					}

					// The order returned by GetBestActions is kept, and each entry is labelled
					// InstallAsset.
					foreach (var best in GetBestActions(gameState, assetInstallOptions))
					{
						rankedOptions.Add(new LabelledAction(best, ActionPriorityLabel.InstallAsset,
							"GetRankedInstallOptions assets"));
						if (rankedOptions.Count >= limit)
						{
							return ProcessAndReturn(rankedOptions, limit);
						}
					}
				}
			}

			// goneForCheap needs a server to protect with no unrezzed ice. It also needs either a
			// protection margin (protection value minus contents value) below
			// WeakServerProtectionThreshold, or PriorityOnly being off.
			bool isSufficientEconomy = IsSufficientEconomy(gameState, PlayerSide.Corporation);
			var serverToProtect = GetServerToProtect(gameState, logFunc);
			bool goneForCheap = GetUnrezzedIce(serverToProtect).Count == 0 &&
			                    (GetServerCurrentProtectionValue(gameState, serverToProtect) -
			                     GetServerContentsValue(gameState, serverToProtect) <
			                     CorpStrategyParameters.WeakServerProtectionThreshold || !rankedInstallFlags.PriorityOnly);

			// ice in server to protect
			var primeProtectionInstallOptions = GetIceInstallOptions(gameState, installActions, serverToProtect, rankedInstallFlags);

			// When economy is short and the server already has rezzed ice, protection ice is held
			// back at this stage.
			if (!isSufficientEconomy)
			{
				if (GetRezzedIce(serverToProtect).Count > 0)
				{
					goneForCheap = false;
				}
			}

			// && binds tighter than ||, so this reads as goneForCheap || (isSufficientEconomy &&
			// !PriorityOnly). The prime options are computed either way, because the new-server
			// stage below may reuse them.
			if (goneForCheap || isSufficientEconomy && !rankedInstallFlags.PriorityOnly)
			{
				rankedOptions = rankedOptions.Concat(primeProtectionInstallOptions).ToList();
				if (rankedOptions.Count >= limit)
				{
					return ProcessAndReturn(rankedOptions, limit);
				}
			}

			// always upgrade if we have the cash
			List<LabelledAction> upgrades = new List<LabelledAction>();
			// Unique cards with a copy already installed are removed before the best upgrade is
			// chosen.
			var availableUniqueUpgradeActions =
				installActions.Where(aam =>
					!IsUniqueAndCopyInstalled(gameState, gameState.GetInstanceFromId(aam.Card1Id).Info.Title)).ToList();

			var upgradeAction = GetBestUpgradeAction(gameState, availableUniqueUpgradeActions);
			if (upgradeAction != null)
			{
				upgrades.Add(new LabelledAction(upgradeAction, ActionPriorityLabel.InstallUpgrade,
					"Returned by GetBestUpgradeAction"));
			}
			else
			{
				logFunc?.Invoke("No suitable upgrade choices");
			}

			// An upgrade is appended only when economy is sufficient. Otherwise it is just logged.
			if (isSufficientEconomy)
			{
				rankedOptions = rankedOptions.Concat(upgrades).ToList();
				if (rankedOptions.Count >= limit)
				{
					return ProcessAndReturn(rankedOptions, limit);
				}
			}
			else
			{
				if (upgrades.Count > 0)
				{
					logFunc?.Invoke("Too poor to upgrade right now");
				}
			}

			// available HVT into scoring servers
			var scoringServers = GetScoringServers(gameState, emptyProtectedRemotes);
			var hvtOptions = new List<LabelledAction>();
			foreach (var installAction in installActions)
			{
				var card = gameState.GetInstanceFromId(installAction.Card1Id);
				// When the Corporation has no spare click and the Runner can still act, cards the
				// Runner already knows about are not offered as HVT installs.
				if (!hasSpareClicks && !runnerOutOfClicks)
				{
					if (IsCardKnownToRunner(card))
					{
						continue;
					}
				}

				if (IsHighValueTarget(gameState, card))
				{
					if (scoringServers.Contains(gameState.GetServerByID(installAction.ServerId)))
					{
						hvtOptions.Add(new LabelledAction(installAction,
							ActionPriorityLabel.InstallHVTIntoScoringServer, "HVT into scoring server"));
					}
				}
			}

			// Filled in the same order as scoringServers, so index i of each list refers to the
			// same server.
			var scoringWindowValues = new List<double>();
			foreach (var scoringServer in scoringServers)
			{
				scoringWindowValues.Add(GetScoringWindowValue(gameState, scoringServer));
			}

			if (scoringWindowValues.Count > 0)
			{
				logFunc?.Invoke(
					$"Scoring windows for empty protected servers: {string.Join(",", scoringWindowValues)}");
			}
			else
			{
				logFunc?.Invoke("No suitable scoring servers at the moment");
			}

			// Sorts ascending by how far a card's advancement limit is from its server's scoring
			// window value. For example, with limits 3 and 5 and a window of 4 in both servers,
			// both differences are 1 and they tie. A server missing from scoringServers scores 0.
			// List.Sort is not stable, so tied entries may be reordered.
			hvtOptions.Sort((a, b) =>
			{
				var serverA = gameState.GetServerByID(a.Action.ServerId);
				var serverB = gameState.GetServerByID(b.Action.ServerId);
				var advA = GetAdvancementLimit(gameState, gameState.GetInstanceFromId(a.Action.Card1Id));
				var advB = GetAdvancementLimit(gameState, gameState.GetInstanceFromId(b.Action.Card1Id));
				double scoreA = 0;
				double scoreB = 0;
				for (var i = 0; i < scoringServers.Count; i++)
				{
					if (scoringServers[i] == serverA)
					{
						scoreA = scoringWindowValues[i];
					}

					if (scoringServers[i] == serverB)
					{
						scoreB = scoringWindowValues[i];
					}
				}

				var differenceA = Math.Abs(advA - scoreA);
				var differenceB = Math.Abs(advB - scoreB);
				return differenceA.CompareTo(differenceB);
			});


			// Checks that labels never decrease within the part that will be returned, then cuts
			// the list to maxElements. A list already at or under the limit is returned as the
			// same instance. As a local function it can be called from the earlier returns in this
			// method.
			List<LabelledAction> ProcessAndReturn(List<LabelledAction> list, int maxElements)
			{
				//sanity
				for (var i = 1; i < Math.Min(list.Count, maxElements); i++)
				{
					if (list[i].Label < list[i - 1].Label)
					{
						throw new InvalidOperationException($"Invalid action ordering detected in ranking options. " +
						                                    $"Action at index {i - 1} has lower priority label '{list[i - 1].Label}' ({(int)list[i - 1].Label}) " +
						                                    $"than action at index {i} with label '{list[i].Label}' ({(int)list[i].Label}).");
					}
				}

				if (list.Count > maxElements)
				{
					return list.GetRange(0, maxElements);
				}

				return list;
			}

			rankedOptions = rankedOptions.Concat(hvtOptions).ToList();
			if (rankedOptions.Count >= limit)
			{
				return ProcessAndReturn(rankedOptions, limit);
			}

			// ice in remote to protect
			Server remoteToProtect = null;
			// remoteToProtect is the server to protect only when an empty protected remote exists.
			// Otherwise it stays null.
			if (emptyProtectedRemotes.Count > 0)
			{
				remoteToProtect = serverToProtect;
			}

			// With sufficient economy this stage also runs for a null remote. When serverToProtect
			// is null too, the two are equal and the prime options are reused instead of calling
			// GetIceInstallOptions again.
			if (remoteToProtect != null || isSufficientEconomy)
			{
				var actualIceInstallOptions = new List<LabelledAction>();
				if (remoteToProtect == serverToProtect)
				{
					actualIceInstallOptions = primeProtectionInstallOptions;
				}
				else
				{
					actualIceInstallOptions = GetIceInstallOptions(gameState, installActions, remoteToProtect, rankedInstallFlags);
				}

				var newServerIceOptions = new List<LabelledAction>();
				// Every candidate is relabelled InstallIceNewServer and keeps its action, whatever
				// label GetIceInstallOptions gave it.
				foreach (var ice in actualIceInstallOptions)
				{
					logFunc?.Invoke(
						$"Considering {gameState.GetInstanceFromId(ice.Action.Card1Id).Info.Title} into new server");
					newServerIceOptions.Add(new LabelledAction(ice.Action,
						ActionPriorityLabel.InstallIceNewServer,
						"returned by GetIceInstallOptions for new server"));
				}

				if (newServerIceOptions.Count > 0)
				{
					logFunc?.Invoke($"Maybe ice protecting {remoteToProtect ?? (object) "new remote"}");
					rankedOptions = rankedOptions.Concat(newServerIceOptions).ToList();
					// Any ice found here ends the ranking at once.
					return ProcessAndReturn(rankedOptions, limit);
				}
				else
				{
					logFunc?.Invoke("Don't want to install ICE right now");
				}
			}
			else if (!isSufficientEconomy && rankedOptions.Count == 0)
			{
				// if isSufficientEconomy was false, it may not be worthwhile installing ice in other servers.
				logFunc?.Invoke("Economy maybe more important than more ice");
			}

			return ProcessAndReturn(rankedOptions, limit);
		}

		/// <summary>
		/// Keeps the empty protected remotes that pass IsScoringServer, in their original order.
		/// </summary>
		public List<RemoteServer> GetScoringServers(CGameState gameState, List<RemoteServer> emptyProtectedRemotes)
		{
			List<RemoteServer> scoringServers = new List<RemoteServer>();

			foreach (var remote in emptyProtectedRemotes)
			{
				if (IsScoringServer(gameState, remote))
				{
					scoringServers.Add(remote);
				}
			}

			return scoringServers;
		}

		/// <summary>
		/// The checks run in order: a Hostile card is always trashed, then an explicit reason to
		/// trash. A basic trash then needs enough economy. Any other trash action must not be
		/// excluded. Last, the card's hint decides.
		/// </summary>
		public bool GetWhetherToTrashAccessedCard(CGameState gameState, AvailableActionModel trashAction,
			List<AvailableActionModel> availableActions)
		{
			if (gameState.AccessedCard.GetFinalSubtypes().Contains(Subtype.Hostile))
			{
				return true;
			}

			if (IsGivenReasonToTrash(gameState, gameState.AccessedCard, PlayerSide.Runner))
			{
				return true;
			}

			if (trashAction.Type == PlayerActionType.BasicAccessTrash)
			{
				int trashCostCredits = gameState.GetFinalCardAccessTrashCosts(gameState.AccessedCard).Credits;
				// A trash cost below one credit always counts as affordable.
				var sufficientEconomy = IsSufficientEconomy(gameState, PlayerSide.Runner, true) || trashCostCredits < 1;
				if (!sufficientEconomy)
				{
					// Adds up the amounts of every legal credit source for trashing this card,
					// ignoring sources of type None. For example, a cost of 3 against sources of 2
					// and 1 is affordable.
					if (gameState.GetLegalCreditSources(PlayerSide.Runner, SpendingType.TrashCorp, gameState.AccessedCard)
						    .Where(s => s.Type != CreditSourceType.None)
						    .Sum(s => s.Amount) >= trashCostCredits)
					{
						sufficientEconomy = true; // can actually afford to trash
					}
				}

				if (!sufficientEconomy)
				{
					return false;
				}
			}
			else if (IsActionExcluded(gameState, availableActions, trashAction,  new HashSet<For>()))
			{
				return false;
			}

			var hintData = new CardSpecificHintData(gameState, gameState.AccessedCard);
			// Trashes unless the card's hint data returns true for ReasonNotToTrashOnAccess. A
			// missing hint defaults to false, so the card is trashed.
			return GetSingleBoolValue(hintData, For.ReasonNotToTrashOnAccess, false) == false;
		}

		public static Costs GetActionCosts(CGameState gameState, AvailableActionModel actionModel,
			bool hackTreatAsRTA = false)
		{
			// Simple action types get fixed costs without building an AvailableAction.
			switch (actionModel.Type)
			{
				case PlayerActionType.ClickToDraw:
					return Costs.ONE_CLICK;
				case PlayerActionType.ClickForCredit:
					return Costs.ONE_CLICK;
				case PlayerActionType.Purge:
					return Costs.PURGE;
				case PlayerActionType.PassPriority:
					return Costs.NONE;
				case PlayerActionType.PassPrevention:
					return Costs.NONE;
				case PlayerActionType.SelectTrigger:
					return Costs.NONE;
			}

			var availableAction = GetAvailableActionFromModel(gameState, actionModel);

			// Every other type is costed through its spending type. A type with no spending type
			// throws instead of guessing a cost.
			var spendType = actionModel.Type.ToSpendingType();

			if (spendType == SpendingType.None)
			{
				throw new NotImplementedException(
					$"Action type {actionModel.Type} not supported in AI cost calculation");
			}

			return gameState.GetActionCosts(availableAction, spendType, hackTreatAsRTA: hackTreatAsRTA);
		}

		public static AvailableAction GetAvailableActionFromModelForState(CGameState gameState,
			AvailableActionModel model)
		{
			// Card, target card and server are resolved from the model's IDs in the given state.
			var card = gameState.GetInstanceFromId(model.Card1Id);
			var targetCard = gameState.GetInstanceFromId(model.Card2Id);
			var targetServer = gameState.GetServerByID(model.ServerId);
			// Paid abilities are searched first, then paid interrupt abilities. A null card gives
			// a null ability.
			var ability = card?.GetFinalPaidAbilities()?.FirstOrDefault(a => a.AbilityId == model.AbilityId) ??
			              card?.CardRules?.GetPaidInterruptAbilities()?.FirstOrDefault(a =>
				              a.AbilityId == model.AbilityId);
			// Any source ID other than -1 maps to the activation currently executing, not to an
			// activation looked up by that ID.
			var sourceAbilityActivation = model.AbilityActivationSourceId != -1
				? gameState.HACK_GetTimingEngine().GetExecutingAbilityActivation()
				: null;

			AbilityActivation trigger = null;
			// The trigger comes from the reaction window when one is open, and from the prevention
			// trigger instances otherwise.
			if (model.TriggerId != -1)
			{
				if (gameState.HACK_GetTimingEngine().InReactionWindow())
				{
					trigger = gameState.HACK_GetTimingEngine().GetActivatableReactionWindowInstances()
						.FirstOrDefault(t => t.AbilityActivationId == model.TriggerId);
				}
				else
				{
					trigger = gameState.HACK_GetTimingEngine().GetPreventionTriggerInstances()
						.FirstOrDefault(t => t.AbilityActivationId == model.TriggerId);
				}
			}

			return new AvailableAction()
			{
				Type = model.Type,
				Card1 = card,
				Card2 = targetCard,
				Server = targetServer,
				Ability = ability,
				AbilityActivationSource = sourceAbilityActivation,
				DestinationIndex = model.DestinationIndex,
				PendingTrigger = trigger,
				IgnoreAllCosts = model.IgnoreAllCosts,
				CreditCostModifier = model.CreditCostModifier,
				IgnoreCreditCosts = model.IgnoreCreditCosts,
				IgnoreInstallCosts = model.IgnoreInstallCosts,
				IgnoreAdditionalCosts = model.IgnoreAdditionalCosts
			};
		}

		private static AvailableAction GetAvailableActionFromModel(CGameState gameState, AvailableActionModel model)
		{
			return GetAvailableActionFromModelForState(gameState, model);
		}

		public static (AvailableActionModel, AvailableAction) GenerateAvailableActionTupleForState(
			CGameState gameState, AvailableActionModel model)
		{
			return (model, GetAvailableActionFromModelForState(gameState, model));
		}

		/// <summary>
		/// Pairs each model with its rebuilt action, keeping the input order.
		/// </summary>
		public static List<(AvailableActionModel, AvailableAction)> GenerateAvailableActionTuplesForState(
			CGameState gameState, List<AvailableActionModel> models)
		{
			return models.Select((model) =>
			{
				return GenerateAvailableActionTupleForState(gameState, model);
			}).ToList();
		}

		public static Server GetRunServer(CGameState gameState)
		{
			return gameState.HACK_GetTimingEngine().GetRunServer();
		}

		/// <summary>
		/// Returns None when the timing engine has no current turn.
		/// </summary>
		public PlayerSide GetPlayerTurn(CGameState gameState)
		{
			var turn = gameState.HACK_GetTimingEngine().GetCurrentTurn();
			if (turn != null)
			{
				return turn.ActivePlayer;
			}

			return PlayerSide.None;
		}

		/// <summary>
		/// Returns the ice's index in the server, 0 for a null server, or Ice.Count (one past the
		/// last index) when the card is not in that server.
		/// </summary>
		public static int GetIcePositionInServer(CardInstance iceCard, Server server)
		{
			if (server == null)
			{
				return 0;
			}

			var pos = server.Ice.IndexOf(iceCard);
			if (pos > -1)
			{
				return pos;
			}

			return server.Ice.Count;
		}

		/// <summary>
		/// A null server gives an empty list rather than an exception. GetRezzedIce below does the
		/// same.
		/// </summary>
		public static List<CardInstance> GetUnrezzedIce(Server server)
		{
			List<CardInstance> unrezzed = new List<CardInstance>();
			if (server == null)
			{
				return unrezzed;
			}

			foreach (var ice in server.Ice)
			{
				if (!ice.IsRezzed)
				{
					unrezzed.Add(ice);
				}
			}

			return unrezzed;
		}

		public static List<CardInstance> GetRezzedIce(Server server)
		{
			List<CardInstance> rezzed = new List<CardInstance>();
			if (server == null)
			{
				return rezzed;
			}

			foreach (var ice in server.Ice)
			{
				if (ice.IsRezzed)
				{
					rezzed.Add(ice);
				}
			}

			return rezzed;
		}

		/// <summary>
		/// Returns true on the first effect that moves the card into one of possibleZones. When
		/// causes are given, only effects whose ability has a matching trigger count. A trash
		/// effect counts as a move to Heap for Runner cards and to Archives otherwise. Other effect
		/// types are skipped.
		/// </summary>
		private static bool CheckEffectsForMovement(CardInstance cardInstance, List<CardInstanceZoneType> possibleZones,
			List<EventTrigger> possibleCauses, IEnumerable<RulesEffect> effects)
		{
			foreach (var effect in effects)
			{
				if (possibleCauses != null && possibleCauses.Count > 0)
				{
					if (effect.AbilitySource?.Ability == null)
					{
						continue;
					}

					if (!effect.AbilitySource.Ability.Triggers.Any(t => possibleCauses.Contains(t)))
					{
						continue;
					}
				}

				if (effect is MoveCardsEffect moveCardsEffect)
				{
					if (!moveCardsEffect.CardsToMove.Contains(cardInstance) ||
					    !possibleZones.Contains(moveCardsEffect.TargetZone))
					{
						continue;
					}
					else
					{
						return true; // a card movement effect that matches!
					}
				}

				if (effect is TrashEffect trashEffect)
				{
					if (!trashEffect.mTargets.Contains(cardInstance))
					{
						continue;
					}

					var targetZone = cardInstance.Info.Side == PlayerSide.Runner
						? CardInstanceZoneType.Heap
						: CardInstanceZoneType.Archives;

					if (!possibleZones.Contains(targetZone))
					{
						continue;
					}
					else
					{
						return true; // a card movement effect that matches - trash
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Sorts ascending by a rank where lower values are revealed first. Types with a trash cost
		/// rank 2, those without rank 1, programs rank 2, assets and upgrades rank 3 or 4 when
		/// Ambush or Hostile, and agendas rank 5 plus their points, so a 2-point agenda ranks 7.
		/// Unlisted types rank 0. Lists under two items are returned as they are.
		/// </summary>
		public static List<CardInstance> GetRankedRevealPriorities(List<CardInstance> cardInstances)
		{
			if (cardInstances.Count < 2)
			{
				return cardInstances;
			}

			return cardInstances.OrderBy(
				card =>
				{
					switch (card.Info.Type)
					{
						case CardType.Operation:
						case CardType.ICE:
						case CardType.Hardware:
						case CardType.Resource:
						case CardType.Event:
							return card.Info.TrashCost.HasValue ? 2 : 1;
						case CardType.Program:
							return 2;
						case CardType.Upgrade:
						case CardType.Asset:
							if (card.GetFinalSubtypes().Any(st => st == Subtype.Ambush || st == Subtype.Hostile))
							{
								return 4;
							}
							else
							{
								return 3;
							}
						case CardType.Agenda:
							return 5 + card.Info.AgendaPoints;
						default:
							return 0;
					}
				}).ToList();
		}

		/// <summary>
		/// Returns null for an empty list.
		/// </summary>
		public static CardInstance GetBestCardToReveal(List<CardInstance> cardInstances)
		{
			return GetRankedRevealPriorities(cardInstances).FirstOrDefault();
		}
	}
}
