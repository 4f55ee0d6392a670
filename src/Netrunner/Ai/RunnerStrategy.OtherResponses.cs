/*
 * Answers every decision request that is not a main action choice by checking the request's
 * runtime type and returning the matching response. Most branches first ask mCardStrategyHints for
 * a card-specific answer, using the ability data from the current ExecutionContext or
 * ActionProcedure. If there is no hint, they use a local heuristic based on mGameState, and
 * otherwise a random legal choice. Mid-run requests defer to GetBestMidRunResponse. Some branches
 * set mLogicContext before deciding, and a request type with no branch ends in an exception.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Netrunner.Ai
{
	public partial class RunnerStrategy : IStrategy
	{
		/// <summary>
		/// Each branch returns as soon as it has an answer, so the order of checks decides which
		/// source wins. The only way to reach the final exception is a request type with no branch,
		/// or a SelectSubroutinesRequest that got no subroutine response.
		/// </summary>
		private DecisionResponse GetOtherResponseInternal(DecisionRequest req, RulesStateMachine rulesStateMachine)
		{
			if (req is SelectSimpleOptionRequest simpleOptionRequest)
			{
				// if there's just one non-disabled option, then let's choose that without even asking
				int chosenIndex = -1;

				// Get the enabled options
				var nonDisabledOptions = new List<(int Index, string Name)>();
				// Each entry keeps its position in the full Options list, so every index returned
				// later refers to the original list and not to the filtered one.
				for (int o = 0; o < simpleOptionRequest.Options.Count; ++o)
				{
					if (simpleOptionRequest.EnabledOptions[o])
						nonDisabledOptions.Add((o, simpleOptionRequest.Options[o]));
				}

				// If there's only one option, there's nothing to decide!
				if (nonDisabledOptions.Count == 1 && simpleOptionRequest.Minimum == 1 && simpleOptionRequest.Maximum == 1)
				{
					chosenIndex = nonDisabledOptions[0].Index;
				}

				// Handle choosing to Mulligan
				if (chosenIndex < 0 && nonDisabledOptions.Count == 2 && nonDisabledOptions[1].Name == "Take a Mulligan")
				{
					mLogicContext = "Mulligan";
					bool shouldMulligan = false;

					var currentKeepableCards = GetCardsWorthKeeping(mGameState.GetGripForPlayOrInstall());
					// The hand is mulliganed only when it contains no card worth keeping; one
					// keepable card is enough to keep it.
					if (currentKeepableCards.Count < 1)
					{
						shouldMulligan = true;
					}

					chosenIndex = shouldMulligan ? 1 : 0;
				}

				// If it's a card ability, ask the card hints
				if (chosenIndex < 0)
				{
					// Ability hints apply only while an ability is resolving and has activation
					// data. A hint index of -1 means no preference.
					if (rulesStateMachine is ExecutionContext executionContext)
					{
						var activationData = executionContext.AbilityActivation?.Data;
						if (activationData != null)
						{
							chosenIndex = mCardStrategyHints.GetBestCardAbilitySimpleOptionIndex(mGameState, activationData, nonDisabledOptions);
						}
						if (chosenIndex > -1)
							Log($"Choosing based on card hint for {activationData.SourceCard} resolving");
					}
				}

				// If it's an action, ask the card hints
				if (chosenIndex < 0 && rulesStateMachine is ActionProcedure action)
				{
					var actionCard = action.PendingAction?.Card1;
					if (actionCard != null)
					{
						// An action has no activation data, so a fresh invocation record is built
						// with the action's card as its source. This lets the same ability hint
						// lookup be reused.
						var activationData = new AbilityInvocationData(mGameState, mGameState.HACK_GetTimingEngine()) { SourceCard = actionCard };
						chosenIndex = mCardStrategyHints.GetBestCardAbilitySimpleOptionIndex(mGameState, activationData, nonDisabledOptions);
						if (chosenIndex > -1)
							Log($"Choosing simple based on card hint for {action.PendingAction}");
					}
				}

				// See if there is anything mid-run to do
				if (mGameState.HACK_GetTimingEngine().GetRunState() != RunState.None)
				{
					var bestMidRunResponse = GetBestMidRunResponse();
					if (bestMidRunResponse != null)
						return bestMidRunResponse;
				}

				// Anything else, just handle it at random
				if (chosenIndex < 0)
				{
					var choices = string.Join("; ", nonDisabledOptions.Select(tuple => tuple.Name));
					Log("SimpleOptionRequest unhandled, choosing at random from " + choices);
					chosenIndex = nonDisabledOptions.RandomEntry().Index;
				}

				return new SelectSimpleOptionResponse()
				{
					ChosenIndices = new List<int>() { chosenIndex },
				};
			}


			// The order is card hints, then the no-constraint cases, then the single "Free up
			// memory" constraint, and finally a random fill of the first constraint.
			if (req is ChooseCardsRequest chooseCardsRequest)
			{
				// First, see if there are any card specific hints
				var chooseCardsResponse = mCardStrategyHints.GetBestChooseCardsResponseOrNull(mGameState, rulesStateMachine, chooseCardsRequest);
				if (chooseCardsResponse != null)
				{
					Log($"ChooseCardsRequest: chose {chooseCardsResponse.ChosenCards.Count} card(s)");
					return chooseCardsResponse;
				}

				// HACK: Handle various cases explicitly, need to improve this!
				// Simple case, choose subset of allowed values
				if (chooseCardsRequest.Constraints == null || chooseCardsRequest.Constraints.Count == 0)
				{
					// Duplicates allowed means the same option id may be chosen more than once,
					// between MinToChoose and MaxToChoose picks.
					if (chooseCardsRequest.AllowDuplicates)
					{
						Log("ChooseCardsRequest nonunique unhandled, choosing at random");
						return new ChooseCardsResponse()
						{
							ChosenCards = chooseCardsRequest.OptionIds.RandomNonUniqueList(chooseCardsRequest.MinToChoose, chooseCardsRequest.MaxToChoose)
						};
					}
					else
					{
						// Handle choosing what to trash when installing
						if (rulesStateMachine is ActionProcedure action && action.ActionProcedureState == ActionProcedureState.AwaitingTrash)
						{
							mLogicContext = "Trash on install";
							var validTrash = chooseCardsRequest.OptionIds.Select(c => mGameState.GetInstanceFromId(c)).ToList();
							Log($"Choosing between {chooseCardsRequest.MinToChoose} and {chooseCardsRequest.MaxToChoose} card(s) from [{string.Join(", ", validTrash.Select(t => t.Info.Title))}]");

							var trashChoices = new List<int>();

							if (chooseCardsRequest.MinToChoose == 0)
							{
								foreach (var installedCard in validTrash)
								{
									if (trashChoices.Count >= chooseCardsRequest.MaxToChoose)
										break;

									if (mCardStrategyHints.IsInstalledCardObsolete(mGameState, installedCard))
									{
										Log(installedCard.Info.Title + " is ok to trash");
										trashChoices.Add(installedCard.InstanceID);
									}
								}
							}
							else
							{
								// A non-zero minimum has no handling here and throws.
								throw new NotImplementedException("Need to handle trash minimum number of cards");
							}

							return new ChooseCardsResponse()
							{
								ChosenCards = trashChoices,
							};
						}

						Log("ChooseCardsRequest unique unhandled, choosing at random");
						return new ChooseCardsResponse()
						{
							ChosenCards = chooseCardsRequest.OptionIds.RandomUniqueList(chooseCardsRequest.MinToChoose, chooseCardsRequest.MaxToChoose)
						};
					}
				}
				// General memory gain case
				else if (chooseCardsRequest.Constraints != null && chooseCardsRequest.Constraints.Count == 1 && !chooseCardsRequest.AllowDuplicates &&
					chooseCardsRequest.Constraints[0].Category == "Free up memory")
				{
					var trashChoices = mCardStrategyHints.GetBestTrashChoices(mGameState, chooseCardsRequest);
					return new ChooseCardsResponse()
					{
						ChosenCards = trashChoices.Select(choice => choice.InstanceID).ToList()
					};
				}
				// Any other constraint case, choose at random
				else
				{
					Log($"ChooseCardsRequest with {chooseCardsRequest.Constraints.Count} constraints and AllowDuplicates={chooseCardsRequest.AllowDuplicates} for Category={string.Join(", ", chooseCardsRequest.Constraints.Select(c => c.Category))} unhandled, choosing at random");

					// HACK: Randomly add cards until minimum and don't exceed upper bound
					// We assume just 1 constraint, and zero duplicates
					var min = chooseCardsRequest.Constraints[0].MinimumSum;
					var max = chooseCardsRequest.Constraints[0].MaximumSum;
					var currentSum = 0;
					var weightsIndices = Enumerable.Range(0, chooseCardsRequest.Constraints[0].Weights.Count).ToList();
					var result = new ChooseCardsResponse()
					{
						ChosenCards = new List<int>(),
					};
					while (currentSum < min && weightsIndices.Count > 0)
					{
						int randomWeightIndex = weightsIndices.RandomEntry();
						weightsIndices.Remove(randomWeightIndex);
						var valueToAdd = chooseCardsRequest.Constraints[0].Weights[randomWeightIndex];
						if (currentSum + valueToAdd <= max)
						{
							currentSum += valueToAdd;
							result.ChosenCards.Add(chooseCardsRequest.OptionIds[randomWeightIndex]);
						}
					}

					return result;
				}
			}

			if (req is JackOutOrContinueDecisionRequest)
			{
				var bestMidRunResponse = GetBestMidRunResponse();
				if (bestMidRunResponse != null)
					return bestMidRunResponse;

				// With no mid-run preference the run always continues.
				return new JackOutOrContinueDecisionResponse() { Choice = JackOutDecision.Continue };
			}

			if (req is NumericDecisionRequest numericDecisionRequest)
			{
				// See if a card has a hint
				if (rulesStateMachine is ExecutionContext executionContext)
				{
					var activationData = executionContext.AbilityActivation?.Data;
					if (activationData != null)
					{
						int chosenValue = mCardStrategyHints.GetBestCardAbilityNumericChoice(mGameState, activationData, numericDecisionRequest.Minimum, numericDecisionRequest.Maximum, numericDecisionRequest.MaxRunnerLinkIfTracing);
						if (chosenValue > -1)
						{
							Log("Choosing based on card hint");
							return new NumericDecisionResponse()
							{
								Value = chosenValue
							};
						}
					}
				}

				if (mGameState.TraceState == TraceState.RunnerDeclare)
				{
					Log($"Deciding trace spend up to a maximum of {numericDecisionRequest.Maximum} (Strength: {mGameState.TraceBaseStrength + mGameState.TraceCorpBoost}, Link: {mGameState.GetTotalBaseLink()})");

					// Only a zero minimum spend is supported; any other minimum throws.
					if (numericDecisionRequest.Minimum != 0)
						throw new NotImplementedException("Need to handle zero minimum Runner trace spend");

					// This is the shortfall of link against trace strength. Example: base strength
					// 3 plus corp boost 2 against link 1 needs 4 credits.
					var stillNeeded = mGameState.TraceBaseStrength + mGameState.TraceCorpBoost - mGameState.GetTotalBaseLink();
					if (stillNeeded > 0)
					{
						// If the shortfall exceeds Maximum, paying cannot stop the trace, so the
						// strategy spends 0.
						if (stillNeeded > numericDecisionRequest.Maximum)
						{
							Log("Even spending max credits still wouldn't prevent trace success, might as well save the credits");
							return new NumericDecisionResponse()
							{
								Value = 0
							};
						}
						else if (stillNeeded <= 2)
						{
							Log("That's not too bad, might as well meet it");
							return new NumericDecisionResponse()
							{
								Value = stillNeeded
							};
						}
						else if (mGameState.GetActivePlayer() == PlayerSide.Runner && mGameState.GetRemainingClicks(PlayerSide.Runner) < 1)
						{
							Log("This feels dangerous, better do it");
							return new NumericDecisionResponse()
							{
								Value = stillNeeded,
							};
						}
						else
						{
							// The simulation runs on a copy of the session, so the real game is
							// not touched. It submits a spend of 0, then keeps passing priority
							// until the next request is not an AvailableActionsRequest or offers
							// no pass.
							var gameSessionCopy = mGameState.HACK_GetGameSession().CreateCopy();
							gameSessionCopy.SubmitResponse(new NumericDecisionResponse() { Value = 0 }, true);
							while (true)
							{
								// Try passing
								var request = gameSessionCopy.GetCurrentRequest() as AvailableActionsRequest;
								if (request == null)
									break;
								if (!request.Actions.Any(a => a.Type == PlayerActionType.PassPriority))
									break;
								gameSessionCopy.SubmitResponse(new AvailableActionsResponse()
								{
									ChosenAction = request.Actions.First(a => a.Type == PlayerActionType.PassPriority)
								}, true);
							}

							// A null current request together with a Corporation match winner is
							// read as not paying losing the game, so the shortfall is paid. Any
							// other outcome spends 0.
							if (gameSessionCopy.GetCurrentRequest() == null && gameSessionCopy.GameState.HACK_GetTimingEngine().GetMatchWinner() == PlayerSide.Corporation)
							{
								Log("Not paying would lead to game loss, so will pay!");
								return new NumericDecisionResponse()
								{
									Value = stillNeeded
								};
							}
							else
							{
								Log("Not sure how dangerous this is...might save my credits");
								return new NumericDecisionResponse()
								{
									Value = 0
								};
							}
						}
					}
					else
					{
						Log("Trace already met, no need to spend");
						return new NumericDecisionResponse()
						{
							Value = 0
						};
					}
				}

				Log("NumericDecisionRequest unhandled, choosing at random");
				return new NumericDecisionResponse()
				{
					Value = CapriceRandomExtensions.mRng.Next(numericDecisionRequest.Minimum, numericDecisionRequest.Maximum + 1)
				};
			}

			if (req is SelectServerRequest selectServerRequest)
			{
				var servers = selectServerRequest.OptionIds.Select(o => mGameState.GetServerByID(o)).ToList();

				Server bestServer = null;
				// Card-specific hints
				if (bestServer == null)
				{
					if (rulesStateMachine is ExecutionContext executionContext)
					{
						var activationData = executionContext.AbilityActivation?.Data;

						if (activationData != null)
							bestServer = mCardStrategyHints.GetBestCardAbilityServer(mGameState, activationData, servers);
					}
				}

				// Choose the best server for attack, based on current data
				if (bestServer == null && mCardStrategyHints.ServerList.Any(s => selectServerRequest.OptionIds.Contains(s.Key)))
				{
					bestServer = mGameState.GetServerByID(mCardStrategyHints.ServerList.Where(s => selectServerRequest.OptionIds.Contains(s.Key)).OrderByDescending(s => s.Value.Potential).Select(s => s.Key).ToList()[0]);
				}

				if (bestServer == null)
				{
					var choices = string.Join("; ", servers);
					Log("SelectServerRequest unhandled, choosing at random from " + choices);
					bestServer = servers.RandomEntry();
				}
				// InstanceID is read without a null check, so servers.RandomEntry must return a
				// server here.
				return new SelectServerResponse()
				{
					Choice = bestServer.InstanceID
				};
			}

			if (req is ChooseNextAccessRequest chooseNextAccessRequest)
			{
				return mCardStrategyHints.GetBestNextAccessResponse(mGameState, chooseNextAccessRequest, true, Log);
			}

			if (req is SelectCreditSourcesRequest selectCreditSourcesRequest)
			{
				return mCardStrategyHints.GetBestSelectCreditSourcesResponse(mGameState, selectCreditSourcesRequest, false, Log);
			}

			// HACK: For now only expect this in the context of the current subroutine,
			// will need to inspect encounter state machine some day maybe
			if (req is SelectSubroutinesRequest)
			{
				var response = GetBestMidRunResponse();
				if (response != null)
				{
					// A mid-run response of any other type is ignored. The request then falls
					// through the remaining checks to the final exception.
					if (response is SelectSubroutinesResponse ssr)
					{
						if (ssr.ChosenIndices.Count == 1)
						{
							Log("Choosing subroutine " + ssr.ChosenIndices[0]);
						}
						else
						{
							Log("Choosing subroutines: " + string.Join(", ", ssr.ChosenIndices));
						}
						return response;
					}
				}
			}

			if (req is SelectCardNameRequest scnr)
			{
				// A restriction of CardType.None allows any type, and prohibited titles are
				// removed. Distinct keeps a title shared by several entries from being counted
				// more than once.
				var names = mCardDatabase
					.GetSupportedCards()
					.Where(ci => scnr.CardTypeRestriction == CardType.None || scnr.CardTypeRestriction == ci.Type)
					.Where(ci => scnr.ProhibitedCardNames == null || !scnr.ProhibitedCardNames.Contains(ci.Title))
					.Select(ci => ci.Title)
					.Distinct()
					.ToList();

				return new SelectCardNameResponse()
				{
					Name = names.RandomEntry()
				};
			}

			if (req is ChooseCardTypeRequest)
			{
				CardType cardType = CardType.None;
				AbilityInvocationData hintDataSource = null;
				if (rulesStateMachine is ExecutionContext execContext)
				{
					hintDataSource = execContext.AbilityActivation?.Data;
				}
				if (hintDataSource != null)
				{
					cardType = mCardStrategyHints.GetBestCardTypeOrNone(new AbilityHintData(mGameState, hintDataSource));

					if (cardType != CardType.None)
					{
						return new ChooseCardTypeResponse()
						{
							Choice = cardType
						};
					}
				}

				Log("ChooseCardTypeRequest unhandled, choosing at random");
				return new ChooseCardTypeResponse()
				{
					Choice = new List<CardType>((CardType[])Enum.GetValues(typeof(CardType))).RandomEntry()
				};
			}

			if (req is GroupCardsRequest grp)
			{
				Log("GroupCardsRequest unhandled, choosing random legal grouping");
				return CapriceGroupCardsHelper.BuildResponse(grp);
			}

			throw new Exception($"Didn't handle {req}");
		}
	}
}
