/*
 * Builds the AI's per-card strategy hints by registering lambdas with a shared CardStrategyHints
 * collection, each keyed by a For purpose. An instance is created for one card name, looks up that
 * card's side in the card database, and every builder method adds one or more hint functions and
 * returns the same instance so calls can be chained. When a registered function runs, it checks
 * which kind of hint data it received and matches the card by title, so every copy of the card
 * answers. It then returns a list of HintResult values: scores attached to specific available
 * actions, or a single int, double, boolean, card, server or choice. An empty list means the card
 * offers nothing, and most functions throw NotImplementedException for a hint data type they do
 * not handle.
 */
using System;
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner.Ai
{
    /// <summary>
    /// Fluent builder for one card's hints. Registration happens immediately inside each method,
    /// not when the chain ends, so the order of chained calls is the order in which functions reach
    /// AddHintFunction.
    /// </summary>
    public class CardStrategyHint
    {
        /// <summary>
        /// Title every hint function compares against; matching is by title, not by instance id, so
        /// all copies of the card share the same hints.
        /// </summary>
        private readonly string mCardName;
        /// <summary>
        /// Shared registry that receives every hint function and also supplies the card database,
        /// the wasteful-install check, the hand-overfull check and static action-cost helpers.
        /// </summary>
        private readonly CardStrategyHints mCardStrategyHints;
        /// <summary>
        /// Side of the card, read once in the constructor; it picks InstallCorp or InstallRunner in
        /// OnlyInstallIf and in the install-replacement helpers.
        /// </summary>
        private readonly PlayerSide mPlayerSide;

        /// <summary>
        /// The name must already exist in the card database, otherwise construction fails, so no
        /// hint can be registered for an unknown card.
        /// </summary>
        public CardStrategyHint(CardStrategyHints cardStrategyHints, string cardName)
        {
            mCardStrategyHints = cardStrategyHints;
            mCardName = cardName;
            // The null-coalescing throw turns a missing card into a NotImplementedException
            // carrying the quoted name, instead of a later null dereference when Side is read.
            var cardInfo = 
                cardStrategyHints.GetCardDatabase().GetCardInfoFromName(cardName) ??
                throw new NotImplementedException($"No card has been implemented with name: \"{cardName}\"");
            mPlayerSide = cardInfo.Side;
        }

        /// <summary>
        /// Registers a For.CanGainStrength answer of true for this card; any other card gets an
        /// empty list, which a caller can read as no claim.
        /// </summary>
        public CardStrategyHint CanGainStrength()
        {
            mCardStrategyHints.AddHintFunction(For.CanGainStrength,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    // Only card-specific data is meaningful here; any other hint data type is
                    // treated as a programming error and throws.
                    if (data is CardSpecificHintData cardSpecificHintData)
                    {
                        // Title comparison is exact and case-sensitive, so a card whose title
                        // differs in any character is ignored.
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                BooleanValue = true
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.CanGainStrength?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Restricts installs of this card through OnlyInstallIf: an install is allowed into a
        /// remote server, or anywhere when no other ICE is currently offered for install.
        /// </summary>
        public CardStrategyHint PreferRemoteServer()
        {
            return OnlyInstallIf(data =>
            {
                // Example: if the only offered InstallCorp actions are for copies of this same
                // card, the title filter removes them, Any() is false and the install passes even
                // into a central server. The Card1Id != -1 filter skips actions with no card
                // before GetInstanceFromId is asked for it.
                return data.AvailableAction.Server is RemoteServer || !data.AvailableActionModels
                    .Where(aam => aam.Card1Id != -1 && aam.Type == PlayerActionType.InstallCorp)
                    .Select(aam => data.GameState.GetInstanceFromId(aam.Card1Id))
                    .Where(c => c.Info.Type == CardType.ICE && c.Info.Title != mCardName).Any();
            });
        }

        /// <summary>
        /// Registers a per-card ceiling for For.AdvancementLimit; the function is evaluated each
        /// time the hint is asked, so the limit can depend on the current game state.
        /// </summary>
        public CardStrategyHint LimitAdvancementTo(Func<CardSpecificHintData, int> valueFunc)
        {
            mCardStrategyHints.AddHintFunction(For.AdvancementLimit,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                IntValue = valueFunc(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.AdvancementLimit?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Fixed-limit form: wraps the constant in a lambda that ignores its data, e.g.
        /// LimitAdvancementTo(3) always answers 3.
        /// </summary>
        public CardStrategyHint LimitAdvancementTo(int value)
        {
            return LimitAdvancementTo(data => value);
        }

        /// <summary>
        /// Answers For.MaxHandSize with the fixed amount for this card; the value is reported as
        /// given and any summing is left to whoever reads the hints.
        /// </summary>
        public CardStrategyHint IncreasesMaxHandSize(int value)
        {
            mCardStrategyHints.AddHintFunction(For.MaxHandSize,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                IntValue = value
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.MaxHandSize?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Registers For.RemoveTags. With a list of available actions it ranks this card's actions
        /// that can remove tags; with card-specific data it just reports how many tags the card
        /// removes.
        /// </summary>
        public CardStrategyHint ProvidesTagRemoval(Func<CardSpecificHintData, int> valueFunc, Timing timing)
        {
            mCardStrategyHints.AddHintFunction(For.RemoveTags,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    // Action branch: only actions whose first card has this card's title are
                    // considered; ToList snapshots them before scoring.
                    if (data is AvailableActionsHintData availableActionHintData)
                    {
                        var availableActionModels = availableActionHintData.AvailableActionModels;
                        foreach (var availableActionModel in availableActionModels
                                     .Where(option =>
                                         availableActionHintData.GameState.GetInstanceFromId(option.Card1Id)?.Info.Title ==
                                         mCardName).ToList())
                        {
                            // Each action gets its own CardSpecificHintData so valueFunc sees the
                            // exact instance behind that action, not merely the title.
                            var cardSpecificHintData = new CardSpecificHintData(availableActionHintData.GameState, availableActionHintData.GameState.GetInstanceFromId(availableActionModel.Card1Id));
                            var primaryScore = 0;
                            var delta = valueFunc(cardSpecificHintData);

                            // Primary score ranks how the removal is used: 3 for activating a
                            // click ability, 2 for playing an event, 1 for installing a runner
                            // card. The action type must agree with the declared timing, e.g. an
                            // Activate action on a card declared as PlayEventOrOp scores 0.
                            if (availableActionModel.Type == PlayerActionType.Activate && timing == Timing.ClickAbility)
                            {
                                primaryScore = 3;
                            }
                            else if (availableActionModel.Type == PlayerActionType.PlayEventOrOp && timing == Timing.PlayEventOrOp)
                            {
                                primaryScore = 2;
                            }
                            else if (availableActionModel.Type == PlayerActionType.InstallRunner && timing == Timing.Installed)
                            {
                                primaryScore = 1;
                            }

                            // Actions with no matching type and timing pair stay at 0 and are
                            // dropped; the tag count itself goes into SecondaryScore for ordering
                            // among equal primaries.
                            if (primaryScore > 0)
                            {
                                returnList.Add(new HintResult
                                {
                                    AvailableActionModels = new List<AvailableActionModel>{availableActionModel},
                                    PrimaryScore = primaryScore,
                                    SecondaryScore = delta
                                });
                            }
                        }
                    }
                    else if (data is CardSpecificHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                IntValue = valueFunc(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.RemoveTags?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Constant form of tag removal; the given timing still decides which action types can be
        /// scored.
        /// </summary>
        public CardStrategyHint ProvidesTagRemoval(int value, Timing timing)
        {
            return ProvidesTagRemoval((data) => value, timing);
        }

        /// <summary>
        /// Answers For.MemoryUnits with the fixed amount for this card when asked with
        /// card-specific data.
        /// </summary>
        public CardStrategyHint ProvidesMemoryUnits(int value)
        {
            mCardStrategyHints.AddHintFunction(For.MemoryUnits,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                IntValue = value
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.MemoryUnits?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Registers two functions from one value function: For.DefensiveAction ranks install or
        /// rez actions of this card, and For.DefensiveValue reports the raw defence value for a
        /// card and server.
        /// </summary>
        public CardStrategyHint ProvidesDefence(Func<CardSpecificServerHintData, double> valueFunc)
        {
            // Action side of the defence hint; requires AvailableActionsHintData and throws for
            // any other type.
            mCardStrategyHints.AddHintFunction(For.DefensiveAction,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is AvailableActionsHintData availableActionHintData)
                    {
                        var availableActionModels = availableActionHintData.AvailableActionModels;
                        foreach (var availableActionModel in availableActionModels
                                     .Where(option =>
                                         availableActionHintData.GameState.GetInstanceFromId(option.Card1Id)?.Info.Title ==
                                         mCardName).ToList())
                        {
                            // The server comes from the action's ServerId, so the same card can
                            // score differently depending on the server it would be installed in
                            // or rezzed on.
                            var cardSpecificHintData = new CardSpecificServerHintData(availableActionHintData.GameState,
                                availableActionHintData.GameState.GetInstanceFromId(availableActionModel.Card1Id), availableActionHintData.GameState.GetServerByID(availableActionModel.ServerId));
                            var delta = valueFunc(cardSpecificHintData);
                            // Only a positive value makes the action a candidate; zero or negative
                            // defence produces nothing, and the value itself is not copied into
                            // the scores.
                            if (delta > 0)
                            {
                                int primaryScore = 0;
                                // Installing outranks rezzing (2 versus 1); any other action type
                                // of this card keeps 0 and is skipped. SecondaryScore is fixed at
                                // 0, so the value function only gates inclusion here.
                                if (availableActionModel.Type == PlayerActionType.InstallCorp)
                                {
                                    primaryScore = 2;
                                }
                                else if (availableActionModel.Type == PlayerActionType.Rez)
                                {
                                    primaryScore = 1;
                                }

                                if (primaryScore > 0)
                                {
                                    returnList.Add(new HintResult
                                    {
                                        AvailableActionModels = new List<AvailableActionModel>{availableActionModel},
                                        PrimaryScore = primaryScore,
                                        SecondaryScore = 0
                                    });
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.DefensiveAction?");
                    }

                    return returnList;
                });

            // Value side of the defence hint: needs CardSpecificServerHintData and returns the
            // same valueFunc result as a double.
            mCardStrategyHints.AddHintFunction(For.DefensiveValue,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificServerHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                DoubleValue = valueFunc(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.DefensiveValue?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Registers For.FloodRescue with a fixed value that is used as both PrimaryScore and
        /// IntValue of a single result.
        /// </summary>
        public CardStrategyHint ProvidesFloodRescue(int value)
        {
            mCardStrategyHints.AddHintFunction(For.FloodRescue,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is AvailableActionsHintData availableActionHintData)
                    {
                        // FirstOrDefault means at most one action is returned even when the card
                        // has several available actions; which one depends on the order of
                        // AvailableActionModels.
                        var model = availableActionHintData.AvailableActionModels.FirstOrDefault(option =>
                            availableActionHintData.GameState.GetInstanceFromId(option.Card1Id)?.Info.Title ==
                            mCardName);
                        if (model != default)
                        {
                            // The result is added whenever a matching action exists, even if value
                            // is 0 or negative; when no action belongs to the card the list stays
                            // empty.
                            returnList.Add(new HintResult
                            {
                                AvailableActionModels = new List<AvailableActionModel>{model},
                                PrimaryScore = value,
                                SecondaryScore = 0,
                                IntValue = value
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.FloodRescue?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Same shape as ProvidesFloodRescue but under For.CardFilter: the first action of this
        /// card is returned with the fixed value as its primary score and IntValue.
        /// </summary>
        public CardStrategyHint ProvidesCardFiltering(int value)
        {
            mCardStrategyHints.AddHintFunction(For.CardFilter,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is AvailableActionsHintData availableActionHintData)
                    {
                        var model = availableActionHintData.AvailableActionModels.FirstOrDefault(option =>
                            availableActionHintData.GameState.GetInstanceFromId(option.Card1Id)?.Info.Title ==
                            mCardName);
                        if (model != default)
                        {
                            returnList.Add(new HintResult
                            {
                                AvailableActionModels = new List<AvailableActionModel>{model},
                                PrimaryScore = value,
                                SecondaryScore = 0,
                                IntValue = value
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.CardFilter?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Answers For.AbilityUseValue with a double computed for the card and server in the hint
        /// data; non-server card data throws.
        /// </summary>
        public CardStrategyHint ProvidesAbilityUseValue(Func<CardSpecificServerHintData, double> valueFunc)
        {
            mCardStrategyHints.AddHintFunction(For.AbilityUseValue,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificServerHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                DoubleValue = valueFunc(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.AbilityUseValue?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Registers For.CardsOnDemand: the function picks which card instances this card can
        /// fetch, and number is reported alongside unchanged.
        /// </summary>
        public CardStrategyHint ProvidesCardsOnDemand(Func<CardSpecificHintData, List<CardInstance>> cardsProvidedFunc, int number)
        {
            mCardStrategyHints.AddHintFunction(For.CardsOnDemand,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            // Both the list and the count go into one result; the list is whatever
                            // cardsProvidedFunc returns, including null or empty.
                            returnList.Add(new HintResult
                            {
                                CardInstances = cardsProvidedFunc(cardSpecificHintData),
                                IntValue = number
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.AdvancementLimit?");
                    }

                    return returnList;
                });

            return this;
        }
        
        /// <summary>
        /// Registers For.BackdoorFromArchives with a probability for the card and server in the
        /// hint data.
        /// </summary>
        public CardStrategyHint ProvidesChanceBackdoorFromArchives(Func<CardSpecificServerHintData, double> chanceFunc)
        {
            mCardStrategyHints.AddHintFunction(For.BackdoorFromArchives,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificServerHintData cardHintData)
                    {
                        if (cardHintData.ThisCard.Info.Title == mCardName)
                        {
                            // The value is clamped to the 0..1 range, so a function returning 1.4
                            // reports 1.0 and one returning -0.2 reports 0.0.
                            var chance = Math.Clamp(chanceFunc(cardHintData), 0.0, 1.0);
                            returnList.Add(new HintResult
                            {
                                DoubleValue = chance
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.BackdoorFromHQIntoArchives?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Registers For.ActionReplacement. Given the currently ranked actions, it offers this
        /// card's actions (or those passing newActionFilter) as replacements when valueFunc
        /// approves. The wrapper methods below narrow valueFunc to one type of replaced action.
        /// </summary>
        public CardStrategyHint IsBetterActionInsteadIf(Func<ActionReplacementHintData, bool> valueFunc, Func<AvailableActionModel, bool>? newActionFilter = null)
        {
            mCardStrategyHints.AddHintFunction(For.ActionReplacement,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is AvailableActionsRankedActionsHintData availableActionsRankedActionsHintData)
                    {
                        // The ranked tuples are passed into every ActionReplacementHintData, so a
                        // missing list is rejected before any candidate is examined.
                        if (availableActionsRankedActionsHintData.RankedActionTuples == null)
                        {
                            throw new Exception("Can't be null");
                        }
                        
                        // There must be at least one ranked action to compare against; an empty
                        // ranking throws rather than returning an empty list.
                        if (availableActionsRankedActionsHintData.RankedActions.FirstOrDefault() == null)
                        {
                            throw new Exception(
                                "IsBetterActionForPurposeIf was called with no response to replace?");
                        }
                        // When no filter was supplied, the default matches actions whose first
                        // card has this card's title; the ??= stores it in the captured parameter,
                        // so later invocations reuse it.
                        newActionFilter ??= aam =>
                            availableActionsRankedActionsHintData.GameState.GetInstanceFromId(aam.Card1Id)?.Info.Title == mCardName;

                        foreach (var availableActionModel in availableActionsRankedActionsHintData.AvailableActionModels.Where(option => newActionFilter(option)).ToList())
                        {
                            // The replacement data carries the candidate action, all ranked tuples
                            // and only the first priority label, or null when PriorityLabels is
                            // empty.
                            var actionReplacementHintData = new ActionReplacementHintData(
                                availableActionsRankedActionsHintData.GameState,
                                availableActionModel,
                                availableActionsRankedActionsHintData.RankedActionTuples, 
                                availableActionsRankedActionsHintData.PriorityLabels.FirstOrDefault());

                            if (valueFunc(actionReplacementHintData))
                            {
                                // Approved candidates get zero scores; inclusion in the list is
                                // the whole signal.
                                returnList.Add(new HintResult
                                {
                                    AvailableActionModels = new List<AvailableActionModel>{availableActionModel},
                                    PrimaryScore = 0,
                                    SecondaryScore = 0
                                });
                            }
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.ActionInsteadOfAction?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Replacement only considered when the action being replaced is an Advance; for any other
        /// old action type the candidate is rejected without calling valueFunc.
        /// </summary>
        public CardStrategyHint IsBetterActionThanAdvanceIf(Func<ActionReplacementHintData, bool> valueFunc)
        {
            return IsBetterActionInsteadIf((data) =>
                data.OldAction.Type == PlayerActionType.Advance
                    ? valueFunc(data)
                    : false);
        }

        /// <summary>
        /// Same gating as the Advance variant but for a Rez being replaced.
        /// </summary>
        public CardStrategyHint IsBetterActionThanRezIf(Func<ActionReplacementHintData, bool> valueFunc)
        {
            return IsBetterActionInsteadIf((data) =>
                data.OldAction.Type == PlayerActionType.Rez
                    ? valueFunc(data)
                    : false);
        }

        /// <summary>
        /// Lets this card's own actions replace a basic click-to-draw when valueFunc agrees.
        /// </summary>
        public CardStrategyHint IsBetterActionThanDrawIf(Func<ActionReplacementHintData, bool> valueFunc)
        {
            return IsBetterActionInsteadIf((data) =>
                data.OldAction.Type == PlayerActionType.ClickToDraw
                    ? valueFunc(data)
                    : false);
        }
        
        /// <summary>
        /// Differs from IsBetterActionThanDrawIf in its filter: any non-draw action, from any card,
        /// may replace a click-to-draw, so this card's condition can promote other cards' actions.
        /// </summary>
        public CardStrategyHint MakesAnotherActionBetterThanDrawIf(Func<ActionReplacementHintData, bool> valueFunc)
        {
            return IsBetterActionInsteadIf((data) =>
                    data.OldAction.Type == PlayerActionType.ClickToDraw ? valueFunc(data) : false,
                    aam => aam.Type != PlayerActionType.ClickToDraw);
        }
        
        /// <summary>
        /// Reverse direction: when the old action is an install of this card's side (InstallCorp
        /// for Corporation, otherwise InstallRunner), a ClickToDraw action from anywhere is offered
        /// as the replacement.
        /// </summary>
        public CardStrategyHint MakesBasicDrawBetterThanInstallIf(Func<ActionReplacementHintData, bool> valueFunc)
        {
            return IsBetterActionInsteadIf((data) =>
                    data.OldAction.Type == (mPlayerSide == PlayerSide.Corporation? PlayerActionType.InstallCorp: PlayerActionType.InstallRunner) ? valueFunc(data) : false,
                aam => aam.Type == PlayerActionType.ClickToDraw);
        }

        /// <summary>
        /// Lets this card's actions replace a click-for-credit when valueFunc agrees.
        /// </summary>
        public CardStrategyHint IsBetterActionThanCreditIf(Func<ActionReplacementHintData, bool> valueFunc)
        {
            return IsBetterActionInsteadIf((data) =>
                data.OldAction.Type == PlayerActionType.ClickForCredit
                    ? valueFunc(data)
                    : false);
        }

        /// <summary>
        /// The replaced install type follows mPlayerSide, so a Corporation card compares against
        /// InstallCorp and anything else against InstallRunner.
        /// </summary>
        public CardStrategyHint IsBetterActionThanInstallIf(Func<ActionReplacementHintData, bool> valueFunc)
        {
            return IsBetterActionInsteadIf((data) =>
                data.OldAction.Type == (mPlayerSide == PlayerSide.Corporation? PlayerActionType.InstallCorp: PlayerActionType.InstallRunner)
                    ? valueFunc(data)
                    : false);
        }

        /// <summary>
        /// Lets this card's actions replace playing an event or operation.
        /// </summary>
        public CardStrategyHint IsBetterActionThanPlayIf(Func<ActionReplacementHintData, bool> valueFunc)
        {
            return IsBetterActionInsteadIf((data) =>
                data.OldAction.Type == PlayerActionType.PlayEventOrOp
                    ? valueFunc(data)
                    : false);
        }

        /// <summary>
        /// Lets this card's actions replace a run.
        /// </summary>
        public CardStrategyHint IsBetterActionThanRunIf(Func<ActionReplacementHintData, bool> valueFunc)
        {
            return IsBetterActionInsteadIf((data) =>
                data.OldAction.Type == PlayerActionType.Run
                    ? valueFunc(data)
                    : false);
        }

        /// <summary>
        /// Shared implementation for the run-related purposes: with a server-specific action list
        /// it scores this card's actions by a positive run value; with card-specific data it
        /// reports the value only when the timing fits the card's location.
        /// </summary>
        public CardStrategyHint ProvidesAdditionalRunActionAndValue(For forPurpose, Func<CardSpecificAvailableActionsServerHintData, double> valueFunc, Timing timing)
        {
            mCardStrategyHints.AddHintFunction(forPurpose,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is AvailableActionsServerHintData availableActionServerHintData)
                    {
                        // Only this card's actions are scored; the full AvailableActionModels list
                        // is still handed to valueFunc through the card-specific data.
                        var filteredActions = availableActionServerHintData.AvailableActionModels.Where(option =>
                                availableActionServerHintData.GameState.GetInstanceFromId(option.Card1Id)?.Info.Title ==
                                mCardName)
                            .ToList();

                        // Install actions of this card are collected once, so the wasteful-install
                        // check can compare the current install against the other offered
                        // installs.
                        var installActions = filteredActions.Where(aam => aam.Type is PlayerActionType.InstallCorp or PlayerActionType.InstallRunner).ToList();
                            
                        foreach (var availableActionModel in filteredActions)
                        {
                            // The server is the one from the hint data, not from each action's
                            // ServerId, so every action is valued against the same run target.
                            var cardSpecificHintData = new CardSpecificAvailableActionsServerHintData(
                                availableActionServerHintData.GameState, availableActionServerHintData.AvailableActionModels,
                                data.GameState.GetInstanceFromId(availableActionModel.Card1Id), 
                                availableActionServerHintData.Server);
                            var value = valueFunc(cardSpecificHintData);
                            // A value of 0 or below drops the action before any type check, so the
                            // throwing branch below is only reached for positive values.
                            if (value > 0)
                            {
                                var secondaryScore = 0;
                                // A runner install counts for Installed or ClickAbility timing.
                                // Example: timing ClickAbility, value 1.5, wasteful check passes →
                                // SecondaryScore 4, PrimaryScore 1.5.
                                if (availableActionModel.Type == PlayerActionType.InstallRunner &&
                                    (timing == Timing.Installed || timing == Timing.ClickAbility))
                                {
                                    // An install that fails the registry's wasteful-install check
                                    // is skipped entirely, not just scored lower.
                                    if (!mCardStrategyHints.IsBasicWastefulInstallCheckPassed(data.GameState,
                                            data.GameState.GetInstanceFromId(availableActionModel.Card1Id), installActions,
                                            availableActionModel))
                                    {
                                        continue;
                                    }
                                    secondaryScore = 4;
                                }
                                else if (availableActionModel.Type == PlayerActionType.Activate &&
                                    timing == Timing.ClickAbility)
                                {
                                    secondaryScore = 3;
                                }
                                else if (availableActionModel.Type == PlayerActionType.Activate && timing == Timing.Installed)
                                {
                                    // Activate under Installed timing gets 0 and is therefore not
                                    // added below, but unlike unknown combinations it does not
                                    // throw.
                                    secondaryScore = 0;
                                }
                                else if (availableActionModel.Type == PlayerActionType.PlayEventOrOp &&
                                    timing == Timing.PlayEventOrOp)
                                {
                                    secondaryScore = 2;
                                }
                                else
                                {
                                    // Any other pairing of action type and timing, such as a Rez
                                    // action, throws with the card title, action type and timing
                                    // in the message.
                                    throw new NotImplementedException($"Unknown ProvidesAdditionalRunActionAndValue combination for {data.GameState.GetInstanceFromId(availableActionModel.Card1Id).Info.Title} (PlayerActionType.{availableActionModel.Type.ToString()} + Timing.{timing.ToString()})");
                                }

                                // Only the 0 case from the Activate-plus-Installed branch reaches
                                // here unadded; every other surviving branch sets a positive
                                // score.
                                if (secondaryScore > 0)
                                {
                                    // The run value is both DoubleValue and PrimaryScore, so
                                    // higher-value actions rank first and the action-type score
                                    // only orders ties.
                                    returnList.Add(new HintResult
                                    {
                                        AvailableActionModels = new List<AvailableActionModel>{availableActionModel},
                                        DoubleValue = value,
                                        PrimaryScore = value,
                                        SecondaryScore = secondaryScore
                                    });
                                }
                            }
                        }
                    }
                    else if (data is CardSpecificAvailableActionsServerHintData cardSpecificHintData)
                    {
                        // The && binds tighter than ||, so this reads (Installed timing and the
                        // card is installed) or InHand timing, and in either case the title must
                        // match. An uninstalled copy with Installed timing reports nothing.
                        if ((timing == Timing.Installed && cardSpecificHintData.ThisCard.IsInstalled()
                             || timing == Timing.InHand)
                            && cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                DoubleValue = valueFunc(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.{forPurpose}?");
                    }

                    return returnList;
                });

            return this;
        }
        
        /// <summary>
        /// Run-assistance form of the shared run hint, registered under For.RunAssistance.
        /// </summary>
        public CardStrategyHint ProvidesRunAssistance(Func<CardSpecificAvailableActionsServerHintData, double> valueFunc, Timing timing) =>
            ProvidesAdditionalRunActionAndValue(For.RunAssistance, valueFunc, timing);
        
        /// <summary>
        /// Registers the shared run hint under For.AdditionalRunPotential.
        /// </summary>
        public CardStrategyHint ProvidesAdditionalRunPotential(Func<CardSpecificAvailableActionsServerHintData, double> valueFunc, Timing timing) =>
            ProvidesAdditionalRunActionAndValue(For.AdditionalRunPotential, valueFunc, timing);
        
        /// <summary>
        /// Registers the shared run hint under For.AdditionalRunAccess.
        /// </summary>
        public CardStrategyHint ProvidesAdditionalRunAccess(Func<CardSpecificAvailableActionsServerHintData, double> valueFunc, Timing timing) =>
            ProvidesAdditionalRunActionAndValue(For.AdditionalRunAccess, valueFunc, timing);

        /// <summary>
        /// Constant-amount overload; forwards every option to the function-based version.
        /// </summary>
        public CardStrategyHint ProvidesCreditEconomy(int amount, Timing timing, Uses usages = Uses.One,
            int initialHostedCredits = 0, Drawback drawback = Drawback.None)
        {
            return ProvidesCreditEconomy((data) => amount, timing, usages, initialHostedCredits, drawback);
        }

        /// <summary>
        /// Constant-amount overload for a card with a drawback but the default single use and no
        /// hosted credits.
        /// </summary>
        public CardStrategyHint ProvidesCreditEconomy(int amount, Timing timing, Drawback drawback)
        {
            return ProvidesCreditEconomy((data) => amount, timing, Uses.One, 0, drawback);
        }
        
        /// <summary>
        /// Registers three functions: For.CreditEconomyAction ranks this card's actions by net
        /// credit gain, For.CreditEconomyValue reports the raw gain, and For.InitialHostedCredits
        /// reports the starting hosted credits.
        /// </summary>
        public CardStrategyHint ProvidesCreditEconomy(Func<CardSpecificHintData, int> valueFunc, Timing timing, Uses usages = Uses.One, int initialHostedCredits = 0, Drawback drawback = Drawback.None)
        {
            // Action ranking: primary score says how and when the action fits the declared timing,
            // secondary the net credits, tertiary a penalty for drawbacks.
            mCardStrategyHints.AddHintFunction(For.CreditEconomyAction,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is AvailableActionsHintData availableActionHintData)
                    {
                        var availableActionModels = availableActionHintData.AvailableActionModels;
                        foreach (var availableActionModel in availableActionModels
                                     .Where(option =>
                                         availableActionHintData.GameState.GetInstanceFromId(option.Card1Id)?.Info.Title ==
                                         mCardName).ToList())
                        {
                            var cardSpecificHintData = new CardSpecificHintData(availableActionHintData.GameState,
                                data.GameState.GetInstanceFromId(availableActionModel.Card1Id));
                            var primaryScore = 0;
                            // Net gain starts as the card's credit value minus the credit cost of
                            // taking the action itself, as reported by GetActionCosts.
                            var secondaryScore =
                                valueFunc(cardSpecificHintData) -
                                CardStrategyHints.GetActionCosts(data.GameState, availableActionModel, false).Credits;
                            int tertiaryScore;

                            if (availableActionModel.Type == PlayerActionType.Activate &&
                                timing == Timing.ClickAbility)
                            {
                                primaryScore = 3;
                            }
                            else if (availableActionModel.Type == PlayerActionType.Rez && timing == Timing.Rez)
                            {
                                primaryScore = 3;
                            }
                            else if (availableActionModel.Type == PlayerActionType.Rez && timing == Timing.PreTurn)
                            {
                                // A pre-turn rez only scores in the CorpPreTurnBeginsWindow turn
                                // state; outside it the rez keeps primary 0 and is dropped.
                                if (data.GameState.TurnState == TurnState.CorpPreTurnBeginsWindow)
                                {
                                    primaryScore = 3;
                                }
                            }
                            else if (availableActionModel.Type == PlayerActionType.Rez && timing == Timing.ClickAbility)
                            {
                                // Rezzing a click-ability card only scores while the Corporation
                                // still has a click left to use the ability.
                                if (data.GameState.GetRemainingClicks(PlayerSide.Corporation) > 0)
                                {
                                    primaryScore = 3;
                                }
                            }
                            else if (availableActionModel.Type == PlayerActionType.PlayEventOrOp &&
                                       timing == Timing.PlayEventOrOp)
                            {
                                primaryScore = 3;
                            }
                            else if (availableActionModel.Type == PlayerActionType.InstallRunner)
                            {
                                // Runner installs are scored for any timing and also subtract the
                                // install credit cost. Example: value 4, action cost 0, install
                                // cost 2 gives secondary 2; with ClickAbility timing, more than
                                // one runner click left and Uses.HostedCredits, primary is 3.
                                var costOfAction =
                                    data.GameState.GetInstallRunnerCardCost(
                                        data.GameState.GetInstanceFromId(availableActionModel.Card1Id)).Credits;
                                secondaryScore -= costOfAction;
                                // More than one remaining click is needed so the install still
                                // leaves a click for the ability; otherwise, or for other timings,
                                // the install only gets primary 1.
                                if (timing == Timing.ClickAbility && data.GameState.GetRemainingClicks(PlayerSide.Runner) > 1)
                                {
                                    if (usages == Uses.HostedCredits)
                                    {
                                        primaryScore = 3;
                                    }
                                    else
                                    {
                                        primaryScore = 2;
                                    }
                                }
                                else
                                {
                                    primaryScore = 1;
                                }
                            }
                            else if (availableActionModel.Type == PlayerActionType.InstallCorp)
                            {
                                // Corp installs subtract the rez cost of the card, since the gain
                                // only comes once it is rezzed.
                                var rezCost =
                                    data.GameState.GetRezCost(data.GameState.GetInstanceFromId(
                                        availableActionModel.Card1Id)).Credits;
                                secondaryScore -= rezCost;
                                // If the base credit pool cannot cover the rez cost, primary stays
                                // 0 and the install is not offered. Example: pool 3, rez cost 5 →
                                // dropped; pool 5 → kept with secondary reduced by 5.
                                if (data.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) >=
                                    rezCost)
                                {
                                    if (timing == Timing.ClickAbility &&
                                        data.GameState.GetRemainingClicks(PlayerSide.Corporation) > 1)
                                    {
                                        if (usages == Uses.HostedCredits)
                                        {
                                            primaryScore = 3;
                                        }
                                        else
                                        {
                                            primaryScore = 2;
                                        }
                                    }
                                    else
                                    {
                                        primaryScore = 1;
                                    }
                                }
                            }

                            // Any drawback other than None lowers the tertiary score to -1, so an
                            // otherwise equal drawback-free source ranks ahead.
                            tertiaryScore = 0;
                            if (drawback != Drawback.None)
                            {
                                tertiaryScore = -1;
                            }

                            // Actions of other types, or pairs whose timing did not match, keep
                            // primary 0 and are left out.
                            if (primaryScore > 0)
                            {
                                returnList.Add(new HintResult
                                {
                                    AvailableActionModels = new List<AvailableActionModel>{availableActionModel},
                                    PrimaryScore = primaryScore,
                                    SecondaryScore = secondaryScore,
                                    TertiaryScore = tertiaryScore
                                });
                            }
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.CreditEconomyAction?");
                    }

                    return returnList;
                });

            // Raw credit value for this card, evaluated with card-specific data; no action costs
            // are subtracted here.
            mCardStrategyHints.AddHintFunction(For.CreditEconomyValue,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                IntValue = valueFunc(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.CreditEconomyValue?");
                    }

                    return returnList;
                });

            // Reports the initialHostedCredits argument unchanged for this card; it is 0 unless a
            // caller passed another amount.
            mCardStrategyHints.AddHintFunction(For.InitialHostedCredits,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                IntValue = initialHostedCredits
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.InitialHostedCredits?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Registers For.CardEconomy: ranks this card's actions by cards gained, or reports the raw
        /// card gain with card-specific data.
        /// </summary>
        public CardStrategyHint ProvidesCardEconomy(Func<CardSpecificHintData, int> valueFunc, Timing timing)
        {
            mCardStrategyHints.AddHintFunction(For.CardEconomy,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is AvailableActionsHintData availableActionHintData)
                    {
                        var availableActionModels = availableActionHintData.AvailableActionModels;
                        foreach (var availableActionModel in availableActionModels
                                     .Where(option =>
                                         availableActionHintData.GameState.GetInstanceFromId(option.Card1Id)?.Info.Title ==
                                         mCardName).ToList())
                        {
                            var cardSpecificHintData = new CardSpecificHintData(availableActionHintData.GameState,
                                data.GameState.GetInstanceFromId(availableActionModel.Card1Id));
                            var primaryScore = 0;
                            // delta starts as the card count from valueFunc and is reduced below
                            // for actions that spend a card.
                            var delta = valueFunc(cardSpecificHintData);
                            if (availableActionModel.Type == PlayerActionType.Activate &&
                                timing == Timing.ClickAbility)
                            {
                                // Activating a click ability ranks highest here (4), above rezzing
                                // (3), playing (2) and installing (1 or 2).
                                primaryScore = 4;
                            }
                            else if (availableActionModel.Type == PlayerActionType.Rez && timing == Timing.Rez)
                            {
                                primaryScore = 3;
                            }
                            else if (availableActionModel.Type == PlayerActionType.Rez && timing == Timing.PreTurn)
                            {
                                if (data.GameState.TurnState == TurnState.CorpPreTurnBeginsWindow)
                                {
                                    primaryScore = 3;
                                }
                            }
                            else if (availableActionModel.Type == PlayerActionType.Rez && timing == Timing.ClickAbility)
                            {
                                if (data.GameState.GetRemainingClicks(PlayerSide.Corporation) > 0)
                                {
                                    primaryScore = 3;
                                }
                            }
                            else if (availableActionModel.Type == PlayerActionType.PlayEventOrOp &&
                                     timing == Timing.PlayEventOrOp)
                            {
                                // Playing the event or operation reduces the net gain by one.
                                // Example: a card worth 3 played as an event scores delta 2.
                                delta -= 1;
                                primaryScore = 2;
                            }
                            else if (availableActionModel.Type == PlayerActionType.InstallRunner)
                            {
                                // Runner installs also cost one from delta, for any timing;
                                // primary is 2 only for a ClickAbility card with more than one
                                // runner click left.
                                delta -= 1;
                                if (timing == Timing.ClickAbility && data.GameState.GetRemainingClicks(PlayerSide.Runner) > 1)
                                {
                                    primaryScore = 2;
                                }
                                else
                                {
                                    primaryScore = 1;
                                }
                            }
                            else if (availableActionModel.Type == PlayerActionType.InstallCorp)
                            {
                                delta -= 1;
                                // Corp installs cost one from delta and are only offered when the
                                // base credit pool covers the card's rez cost.
                                var basePoolCredit = data.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation);
                                var rezCost =
                                    data.GameState.GetRezCost(data.GameState.GetInstanceFromId(
                                        availableActionModel.Card1Id)).Credits;
                                if (basePoolCredit >= rezCost)
                                {
                                    if (timing == Timing.ClickAbility &&
                                        data.GameState.GetRemainingClicks(PlayerSide.Corporation) > 1)
                                    {
                                        primaryScore = 2;
                                    }
                                    else
                                    {
                                        primaryScore = 1;
                                    }
                                }
                            }

                            // The net card gain is written to both DoubleValue and SecondaryScore;
                            // zero or negative deltas are still included when the primary score is
                            // positive.
                            if (primaryScore > 0)
                            {
                                returnList.Add(new HintResult
                                {
                                    AvailableActionModels = new List<AvailableActionModel>{availableActionModel},
                                    DoubleValue = delta,
                                    PrimaryScore = primaryScore,
                                    SecondaryScore = delta
                                });
                            }
                        }
                    }
                    else if (data is CardSpecificHintData cardSpecificHintData)
                    {
                        // Card-specific form reports valueFunc's raw result without the one-card
                        // reduction applied to plays and installs.
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                IntValue = valueFunc(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.CardEconomy?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Constant card-gain overload.
        /// </summary>
        public CardStrategyHint ProvidesCardEconomy(int amount, Timing timing)
        {
            return ProvidesCardEconomy(data => amount, timing);
        }

        /// <summary>
        /// Generic helper: registers an int answer under the given purpose for card-specific data
        /// of this card; other data types throw with the purpose name.
        /// </summary>
        private CardStrategyHint ModifiesInt(Func<CardSpecificHintData, int> valueFunc, For forPurpose)
        {
            mCardStrategyHints.AddHintFunction(forPurpose,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                IntValue = valueFunc(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.{forPurpose}?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Card-specific int adjustment registered under For.ModifyEffectiveFreeMemory.
        /// </summary>
        public CardStrategyHint ModifiesEffectiveFreeMemory(Func<CardSpecificHintData, int> valueFunc)
        {
            return ModifiesInt(valueFunc, For.ModifyEffectiveFreeMemory);
        }

        /// <summary>
        /// Generic double answer for CardSpecificDoubleHintData, the data type that carries a
        /// double for this card.
        /// </summary>
        private CardStrategyHint ModifiesDouble(Func<CardSpecificDoubleHintData, double> valueFunc, For forPurpose)
        {
            mCardStrategyHints.AddHintFunction(forPurpose,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificDoubleHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                DoubleValue = valueFunc(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.{forPurpose}?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Registers the double adjustment under For.ModifyIceProtectionValue.
        /// </summary>
        public CardStrategyHint ModifiesIceProtectionValue(Func<CardSpecificDoubleHintData, double> valueFunc)
        {
            return ModifiesDouble(valueFunc, For.ModifyIceProtectionValue);
        }

        /// <summary>
        /// Generic int answer for data that names a card and a player; callers choose the purpose,
        /// as the three wrappers below do.
        /// </summary>
        public CardStrategyHint ModifiesPlayer(Func<CardSpecificPlayerHintData, int> valueFunc, For forPurpose)
        {
            mCardStrategyHints.AddHintFunction(forPurpose,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificPlayerHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                IntValue = valueFunc(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.{forPurpose}?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Player-specific int registered under For.ModifyBasicDraw.
        /// </summary>
        public CardStrategyHint ModifiesBasicDraw(Func<CardSpecificPlayerHintData, int> valueFunc)
        {
            return ModifiesPlayer(valueFunc, For.ModifyBasicDraw);
        }

        /// <summary>
        /// Player-specific int registered under For.ModifyMaxOverDraw.
        /// </summary>
        public CardStrategyHint ModifiesMaxOverdraw(Func<CardSpecificPlayerHintData, int> valueFunc)
        {
            return ModifiesPlayer(valueFunc, For.ModifyMaxOverDraw);
        }

        /// <summary>
        /// Player-specific int registered under For.ModifyMaxTags.
        /// </summary>
        public CardStrategyHint ModifiesMaxTags(Func<CardSpecificPlayerHintData, int> valueFunc)
        {
            return ModifiesPlayer(valueFunc, For.ModifyMaxTags);
        }

        /// <summary>
        /// Generic int answer for data that names a card and a server; the wrappers below fix the
        /// purpose.
        /// </summary>
        public CardStrategyHint ModifiesServer(Func<CardSpecificServerHintData, int> valueFunc, For forPurpose)
        {
            mCardStrategyHints.AddHintFunction(forPurpose,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificServerHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                IntValue = valueFunc(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.{forPurpose}?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Server-specific int registered under For.ModifyRunBudget.
        /// </summary>
        public CardStrategyHint ModifiesRunBudget(Func<CardSpecificServerHintData, int> valueFunc)
        {
            return ModifiesServer(valueFunc, For.ModifyRunBudget);
        }
        
        /// <summary>
        /// Server-specific int registered under For.ModifyRequiredExtraCreditsAtBreach.
        /// </summary>
        public CardStrategyHint ModifiesRequiredExtraCreditsAtBreach(Func<CardSpecificServerHintData, int> valueFunc)
        {
            return ModifiesServer(valueFunc, For.ModifyRequiredExtraCreditsAtBreach);
        }
        
        /// <summary>
        /// Server-specific int registered under For.ModifyRequiredExtraCardsAtBreach.
        /// </summary>
        public CardStrategyHint ModifiesRequiredExtraCardsAtBreach(Func<CardSpecificServerHintData, int> valueFunc)
        {
            return ModifiesServer(valueFunc, For.ModifyRequiredExtraCardsAtBreach);
        }

        /// <summary>
        /// Generic boolean answer for card-specific data under any purpose; many yes-or-no hints
        /// below are built on it.
        /// </summary>
        public CardStrategyHint CanUseIf(For forPurpose, Func<CardSpecificHintData, bool> func)
        {
            mCardStrategyHints.AddHintFunction(forPurpose,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                BooleanValue = func(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.{forPurpose}?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Boolean answer under For.ScoringUpgrade, computed with the server in the hint data.
        /// </summary>
        public CardStrategyHint CanUpgradeScoringIf(Func<CardSpecificServerHintData, bool> func)
        {
            mCardStrategyHints.AddHintFunction(For.ScoringUpgrade,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is CardSpecificServerHintData cardSpecificHintData)
                    {
                        if (cardSpecificHintData.ThisCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                BooleanValue = func(cardSpecificHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.{For.ScoringUpgrade}?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Unconditional form: this card always answers true for For.ScoringUpgrade.
        /// </summary>
        public CardStrategyHint CanUpgradeScoring()
        {
            return CanUpgradeScoringIf((data) => true);
        }

        /// <summary>
        /// Registers an int under For.ModifyCreditSourcePriority, matched on the source card of
        /// TargetCardHintData.
        /// </summary>
        public CardStrategyHint ModifiesCreditSourcePriority(Func<TargetCardHintData, int> valueFunc)
        {
            mCardStrategyHints.AddHintFunction(For.ModifyCreditSourcePriority,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    // Unlike the other registrations, a different data type or another source card
                    // simply yields an empty list instead of throwing.
                    if (data is TargetCardHintData targetCardHintData &&
                        targetCardHintData.SourceCard.Info.Title == mCardName)
                    {
                        returnList.Add(new HintResult
                        {
                            IntValue = valueFunc(targetCardHintData)
                        });
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Unconditional CanUseIf: the card answers true for the given purpose.
        /// </summary>
        public CardStrategyHint CanUse(For forPurpose)
        {
            return CanUseIf(forPurpose, (data) => true);
        }

        /// <summary>
        /// Boolean registered under For.WorthKeeping.
        /// </summary>
        public CardStrategyHint IsWorthKeepingIf(Func<CardSpecificHintData, bool> func)
        {
            return CanUseIf(For.WorthKeeping, func);
        }
        
        /// <summary>
        /// Boolean registered under For.ObsoleteInstalled.
        /// </summary>
        public CardStrategyHint IsObsoleteInstalledIf(Func<CardSpecificHintData, bool> func)
        {
            return CanUseIf(For.ObsoleteInstalled, func);
        }
        
        /// <summary>
        /// Boolean registered under For.LimitedStrength.
        /// </summary>
        public CardStrategyHint IsLimitedStrengthIf(Func<CardSpecificHintData, bool> func)
        {
            return CanUseIf(For.LimitedStrength, func);
        }
        
        /// <summary>
        /// Marks the card with a constant true under For.RequiresStealthCredits.
        /// </summary>
        public CardStrategyHint RequiresStealthCredits()
        {
            return CanUse(For.RequiresStealthCredits);
        }
        
        /// <summary>
        /// Registered under For.ReasonNotToTrashOnAccess with the predicate negated: when func
        /// returns false the card reports true. Example: a func of data =&gt; false makes every
        /// access answer true.
        /// </summary>
        public CardStrategyHint OnlyTrashOnAccessIf(Func<CardSpecificHintData, bool>  func)
        {
            return CanUseIf(For.ReasonNotToTrashOnAccess, (data) =>
                !func(data));
        }
        
        /// <summary>
        /// Boolean under For.CompatibleIcebreaker; matched on the icebreaker card of the pair, with
        /// the ICE available to func through the data.
        /// </summary>
        public CardStrategyHint IsCompatibleBreakerIf(Func<IcebreakerIceHintData, bool> func)
        {
            mCardStrategyHints.AddHintFunction(For.CompatibleIcebreaker,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is IcebreakerIceHintData icebreakerIceHintData)
                    {
                        if (icebreakerIceHintData.IcebreakerCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                BooleanValue = func(icebreakerIceHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.CompatibleBreaker?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Boolean under For.TrashEffectIsRunSuccess, matched on the card that caused the trash
        /// record.
        /// </summary>
        public CardStrategyHint TrashEffectIsRunSuccessIf(Func<TrashRecordHintData, bool> func)
        {
            mCardStrategyHints.AddHintFunction(For.TrashEffectIsRunSuccess,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is TrashRecordHintData trashRecordHintData)
                    {
                        // The null-conditional chain means a trash record without an activation
                        // source, data or source card produces no result rather than an exception.
                        if (trashRecordHintData.TrashRecord.AbilityActivationSource?.Data?.SourceCard?.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                BooleanValue = func(trashRecordHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.TrashEffectIsRunSuccess?");
                    }

                    return returnList;
                });

            return this;
        }
        
        /// <summary>
        /// Boolean under For.ReasonToDiscardEOT, matched on the source card of the targeted-card
        /// data.
        /// </summary>
        public CardStrategyHint GivesReasonToDiscardTargetCardEOTIf(Func<TargetCardHintData, bool>  func)
        {
            mCardStrategyHints.AddHintFunction(For.ReasonToDiscardEOT,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is TargetCardHintData targetCardHintData)
                    {
                        if (targetCardHintData.SourceCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                BooleanValue = func(targetCardHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.ReasonToDiscardEOT?");
                    }

                    return returnList;
                });

            return this;
        }
        
        /// <summary>
        /// Boolean under For.ReasonToTrash, matched on the source card of the targeted-card data.
        /// </summary>
        public CardStrategyHint GivesReasonToTrashTargetCardIf(Func<TargetCardHintData, bool>  func)
        {
            mCardStrategyHints.AddHintFunction(For.ReasonToTrash,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is TargetCardHintData targetCardHintData)
                    {
                        if (targetCardHintData.SourceCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                BooleanValue = func(targetCardHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.ReasonToTrash?");
                    }

                    return returnList;
                });

            return this;
        }
        
        /// <summary>
        /// Boolean under For.ReasonToForfeit, matched on the source card of the targeted-card data.
        /// </summary>
        public CardStrategyHint GivesReasonToForfeitTargetCardIf(Func<TargetCardHintData, bool>  func)
        {
            mCardStrategyHints.AddHintFunction(For.ReasonToForfeit,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is TargetCardHintData targetCardHintData)
                    {
                        if (targetCardHintData.SourceCard.Info.Title == mCardName)
                        {
                            returnList.Add(new HintResult
                            {
                                BooleanValue = func(targetCardHintData)
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.ReasonToForfeit?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Registers For.Exclude with a list produced by func from the full action list; func is
        /// not restricted to this card's actions.
        /// </summary>
        public CardStrategyHint ExcludesActions(Func<AvailableActionsHintData, List<AvailableActionModel>> func)
        {
            mCardStrategyHints.AddHintFunction(For.Exclude,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    var actions = new List<AvailableActionModel>();
                    if (data is AvailableActionsHintData availableActionHintData)
                    {
                        actions = func(availableActionHintData);
                        // A non-empty list becomes one result; an empty list adds nothing.
                        if (actions.Count > 0)
                        {
                            returnList.Add(new HintResult
                            {
                                AvailableActionModels = actions
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.Exclude?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Registers For.Exclude so that this card's actions of the given type are listed whenever
        /// func returns false for them. Works with either a single action-specific data or a whole
        /// action list.
        /// </summary>
        public CardStrategyHint OnlyIf(PlayerActionType playerActionType, Func<AvailableActionsActionSpecificForPurposesHintData, bool> func)
        {
            mCardStrategyHints.AddHintFunction(For.Exclude,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    var actions = new List<AvailableActionModel>();
                    // Single-action form: the action is listed only when the card, action type and
                    // a false predicate all line up.
                    if (data is AvailableActionsActionSpecificForPurposesHintData availableActionSpecificHintData)
                    {
                        if (availableActionSpecificHintData.ThisCard.Info.Title == mCardName
                            && availableActionSpecificHintData.AvailableAction.Type == playerActionType
                            && !func(availableActionSpecificHintData))
                        {
                            actions.Add(availableActionSpecificHintData.AvailableActionModel);
                        }
                    }
                    else if (data is AvailableActionsHintData availableActionHintData)
                    {
                        // List form: wraps each matching action in
                        // AvailableActionsActionSpecificForPurposesHintData, carrying the full
                        // action list and purposes, so func sees the same shape as the
                        // single-action form.
                        foreach (var availableActionModel in availableActionHintData.AvailableActionModels
                                     .Where(option =>
                                         availableActionHintData.GameState.GetInstanceFromId(option.Card1Id)?.Info.Title ==
                                         mCardName
                                     ).ToList())
                        {
                            if (availableActionModel.Type == playerActionType)
                            {
                                var actionSpecificHintData = new AvailableActionsActionSpecificForPurposesHintData(
                                    availableActionHintData.GameState,
                                    availableActionHintData.AvailableActionModels, availableActionModel,
                                    availableActionHintData.ForPurposes);
                                if (!func(actionSpecificHintData))
                                {
                                    actions.Add(availableActionModel);
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.Exclude?");
                    }

                    // All rejected actions are returned together in one result; none rejected
                    // means an empty list.
                    if (actions.Count > 0)
                    {
                        returnList.Add(new HintResult
                        {
                            AvailableActionModels = actions
                        });
                    }

                    return returnList;
                });

            return this;
        }
        
        /// <summary>
        /// OnlyIf restricted to playing events or operations.
        /// </summary>
        public CardStrategyHint OnlyPlayIf(Func<AvailableActionsActionSpecificForPurposesHintData, bool> func)
        {
            return OnlyIf(PlayerActionType.PlayEventOrOp, func);
        }
        
        /// <summary>
        /// The install action type depends on the card's side, so one call works for either side.
        /// </summary>
        public CardStrategyHint OnlyInstallIf(Func<AvailableActionsActionSpecificForPurposesHintData, bool> func)
        {
            if (mPlayerSide == PlayerSide.Corporation)
            {
                return OnlyIf(PlayerActionType.InstallCorp, func);
            }
            
            if (mPlayerSide == PlayerSide.Runner)
            {
                return OnlyIf(PlayerActionType.InstallRunner, func);
            }

            // Any side other than Corporation or Runner throws at registration time, not when the
            // hint is later evaluated.
            throw new Exception($"Incompatible PlayerSide for {mCardName}");
        }

        /// <summary>
        /// Allows an install when no installed card has this title, or when func permits another
        /// copy.
        /// </summary>
        public CardStrategyHint OnlyInstallOneCopyExceptIf(Func<AvailableActionsActionSpecificForPurposesHintData, bool> func)
        {
            return OnlyInstallIf(data =>
                !data.GameState.GetInstalledCards().Any(c => c.Info.Title == data.ThisCard.Info.Title)
                || func(data));
        }

        /// <summary>
        /// Strict form: a second copy is never allowed, since the exception predicate always
        /// returns false.
        /// </summary>
        public CardStrategyHint OnlyInstallOneCopy()
        {
            return OnlyInstallOneCopyExceptIf((data) => false);
        }

        /// <summary>
        /// Allows a runner install only if, after counting memory of installed copies of this card
        /// and of this copy, at least muReserved memory units remain.
        /// </summary>
        public CardStrategyHint OnlyInstallIfWillNotClogMemory(int muReserved = 3)
        {
            return OnlyInstallIf((data) =>
            {
                // Any action with a second card set passes without the memory check.
                if (data.AvailableAction.Card2 != null)
                {
                    return true;
                }

                var totalMemory = data.GameState.GetTotalMemory();
                var memoryUsedByInstalledCopies = data.GameState.GetInstalledRunnerCards()
                    .Where(c => c.Info.Title == data.ThisCard.Info.Title)
                    .Sum(c => c.GetFinalMemoryCost());

                var memoryCostOfThisCard =
                    data.ThisCard.GetFinalMemoryCost();

                // Example: total memory 4, installed copies using 1, this copy costing 1 → 4 - 1 -
                // 1 = 2, below the default 3, so the install is rejected.
                return totalMemory - memoryUsedByInstalledCopies - memoryCostOfThisCard >= muReserved;
            });
        }

        /// <summary>
        /// Blocks installing this card with the runner's last click unless the install needs no
        /// click, the runner's hand is overfull, or func allows it.
        /// </summary>
        public CardStrategyHint AvoidInstallLastClickExceptIf(Func<AvailableActionsActionSpecificForPurposesHintData, bool> func)
        {
            return OnlyInstallIf((data) =>
            {
                var returnVal = true;
                // With two or more clicks left the install always passes; only the last-click case
                // runs the checks below.
                if (data.GameState.GetRemainingClicks(PlayerSide.Runner) < 2)
                {
                    if (CardStrategyHints.IsClicklessAction(data.GameState, data.AvailableActionModel))
                    {
                        returnVal = true;
                    }
                    else if (mCardStrategyHints.IsHandOverfull(data.GameState, PlayerSide.Runner))
                    {
                        returnVal = true;
                    }
                    else
                    {
                        if (func(data))
                        {
                            returnVal = true;
                        }
                        else
                        {
                            returnVal = false;
                        }
                    }
                }

                return returnVal;
            });
        }

        /// <summary>
        /// Strict form: the last-click install is only allowed for clickless actions or an overfull
        /// hand.
        /// </summary>
        public CardStrategyHint AvoidInstallLastClick() => AvoidInstallLastClickExceptIf((data) => false);

        /// <summary>
        /// OnlyIf for rezzing this card.
        /// </summary>
        public CardStrategyHint OnlyRezIf(Func<AvailableActionsActionSpecificForPurposesHintData, bool> func)
        {
            return OnlyIf(PlayerActionType.Rez, func);
        }

        /// <summary>
        /// OnlyIf for scoring this card.
        /// </summary>
        public CardStrategyHint OnlyScoreIf(Func<AvailableActionsActionSpecificForPurposesHintData, bool> func)
        {
            return OnlyIf(PlayerActionType.Score, func);
        }

        /// <summary>
        /// OnlyIf for activating this card.
        /// </summary>
        public CardStrategyHint OnlyActivateIf(Func<AvailableActionsActionSpecificForPurposesHintData, bool> func)
        {
            return OnlyIf(PlayerActionType.Activate, func);
        }
        
        /// <summary>
        /// OnlyIf for selecting this card's trigger.
        /// </summary>
        public CardStrategyHint OnlySelectTriggerIf(Func<AvailableActionsActionSpecificForPurposesHintData, bool> func)
        {
            return OnlyIf(PlayerActionType.SelectTrigger, func);
        }
        
        /// <summary>
        /// Excludes every PassPriority action when this card has a trigger to select and func
        /// returns false, pushing the player to select the trigger. First cannot throw here because
        /// || evaluates it only after Any found a matching trigger.
        /// </summary>
        public CardStrategyHint OnlyPassTriggerIf(Func<CardSpecificAvailableActionsHintData, bool> func)
        {
            return ExcludesActions(data => !data.AvailableActions.Any(aa => aa.Type == PlayerActionType.SelectTrigger && aa.Card1?.Info.Title == mCardName)
                || func(new CardSpecificAvailableActionsHintData(data.GameState, data.AvailableActionModels,
                    data.AvailableActions.First(aa => aa.Type == PlayerActionType.SelectTrigger && aa.Card1?.Info.Title == mCardName).Card1!)) ? new List<AvailableActionModel>() : 
                data.AvailableActionModels.Where(aam => aam.Type == PlayerActionType.PassPriority).ToList());
        }
        
        /// <summary>
        /// Registers For.SelectTrigger: func decides for each of this card's triggers whether to
        /// select it, and if none are chosen the first PassPriority action is returned instead.
        /// </summary>
        public CardStrategyHint SelectTriggerOrPassPriority(Func<CardSpecificAvailableActionsHintData, PlayerActionType> func)
        {
            mCardStrategyHints.AddHintFunction(For.SelectTrigger,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is AvailableActionsHintData availableActionHintData)
                    {
                        var availableActionModels = availableActionHintData.AvailableActionModels.Where(option =>
                            availableActionHintData.GameState.GetInstanceFromId(option.Card1Id)?.Info.Title ==
                            mCardName && option.Type == PlayerActionType.SelectTrigger).ToList();
                        var fallbackModel =
                            availableActionHintData.AvailableActionModels.FirstOrDefault(option =>
                                option.Type == PlayerActionType.PassPriority);
                        foreach (var model in availableActionModels)
                        {
                            // The card data is given only the filtered trigger actions of this
                            // card, not the full action list.
                            var cardSpecificHintData = new CardSpecificAvailableActionsHintData(availableActionHintData.GameState, availableActionModels, availableActionHintData.GameState.GetInstanceFromId(model.Card1Id));
                            if (func(cardSpecificHintData) == PlayerActionType.SelectTrigger)
                            {
                                returnList.Add(new HintResult
                                {
                                    AvailableActionModels = new List<AvailableActionModel>{model}
                                });
                            }
                        }

                        // The pass fallback is only added when this card had triggers, none was
                        // chosen, and a PassPriority action exists; otherwise the list may stay
                        // empty.
                        if (availableActionModels.Count > 0 && returnList.Count < 1 && fallbackModel != default)
                        {
                            returnList.Add(new HintResult
                            {
                                AvailableActionModels = new List<AvailableActionModel>{fallbackModel}
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.SelectTrigger?");
                    }

                    return returnList;
                });
            
            return this;
        }


        /// <summary>
        /// Registers two functions from one chooser: For.SelectTrigger decides whether to fire this
        /// card's trigger by previewing the actions its ability would offer, and
        /// For.ResolvingAbilityAction picks among those actions while the ability resolves.
        /// </summary>
        public CardStrategyHint ChooseResolutionTimeActions(Func<AvailableActionsHintData, List<AvailableActionModel>?> func)
        {
            mCardStrategyHints.AddHintFunction(For.SelectTrigger,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is AvailableActionsHintData availableActionHintData)
                    {
                        var availableActionModels = availableActionHintData.AvailableActionModels.Where(option =>
                            availableActionHintData.GameState.GetInstanceFromId(option.Card1Id)?.Info.Title ==
                            mCardName).ToList();
                        var fallbackModel =
                            availableActionHintData.AvailableActionModels.FirstOrDefault(option =>
                                option.Type == PlayerActionType.PassPriority);
                        foreach (var currentOption in availableActionModels)
                        {
                            {
                                // Every action of this card must be a trigger selection; any other
                                // action type throws.
                                if (currentOption.Type != PlayerActionType.SelectTrigger)
                                {
                                    throw new NotImplementedException($"Mixed action types not supported");
                                }

                                // Triggers ready to activate are read from the session returned by
                                // CreateCopy; a new copy is made for each option.
                                var readyTriggers = data.GameState.HACK_GetGameSession().CreateCopy().TimingEngine
                                    .GetActivatableReactionWindowInstances();
                                // The trigger is matched by the action's TriggerId; First throws
                                // if no ready trigger has that activation id.
                                var trigger = readyTriggers.First(t =>
                                    t.AbilityActivationId == currentOption.TriggerId);
                                // Only the first instruction is inspected; when it carries a
                                // nested cost, the first instruction that runs after the cost is
                                // paid is used instead.
                                var instruction = trigger.Ability.Instructions[0];
                                if (instruction.NestedCost != null)
                                {
                                    instruction = instruction.NestedCost.IfPaidInstructions[0];
                                }
                                if (instruction != null && instruction.ResolutionTimeActionsFunc != null)
                                {
                                    var actionsForAbility = instruction.ResolutionTimeActionsFunc(trigger.Data).ToList();
                                    // Each proposed action is expanded by
                                    // LegalActions.ProcessProposedAction for the resolving player,
                                    // giving the legal action models func will see.
                                    var alignedActions = actionsForAbility.SelectMany(aa =>
                                            LegalActions.ProcessProposedAction(
                                                instruction.ResolutionTimeActionsPlayer, aa,
                                                trigger.Data.GameState))
                                        .ToList();
                                    var actionsHintData = new PredictedActionsHintData(
                                        availableActionHintData.GameState,
                                        alignedActions, availableActionHintData.ForPurposes);
                                    var cardActions =
                                        func(actionsHintData);
                                    // A null answer adds nothing; a non-empty list selects the
                                    // trigger; an empty list falls back to passing priority when
                                    // that action exists.
                                    if (cardActions != null)
                                    {
                                        if (cardActions.Count > 0)
                                        {
                                            returnList.Add(new HintResult
                                            {
                                                AvailableActionModels = new List<AvailableActionModel> { currentOption }
                                            });
                                        }
                                        else if (fallbackModel != default)
                                        {
                                            returnList.Add(new HintResult
                                            {
                                                AvailableActionModels = new List<AvailableActionModel> { fallbackModel }
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.SelectTrigger?");
                    }

                    return returnList;
                });

            // Resolution side: when this card's ability is resolving, func's list of actions is
            // returned as-is, including an empty list; only null adds nothing.
            mCardStrategyHints.AddHintFunction(For.ResolvingAbilityAction,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is AvailableActionsForAbilityHintData availableActionsForAbilityHintData)
                    {
                        if (availableActionsForAbilityHintData.AbilityInvocationData.SourceCard.Info.Title == mCardName)
                        {
                            var cardActions =
                                func(availableActionsForAbilityHintData);
                            if (cardActions != null)
                            {
                                returnList.Add(new HintResult
                                {
                                    AvailableActionModels = cardActions
                                });
                            }
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.ResolvingAbilityAction?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Single-choice wrapper: a null choice becomes an empty list, which in the trigger stage
        /// leads to passing priority and in the resolution stage returns an empty action list.
        /// </summary>
        public CardStrategyHint ChooseResolutionTimeAction(Func<AvailableActionsHintData, AvailableActionModel?> func)
        {
            return ChooseResolutionTimeActions((data) =>
            {
                var returnList = new List<AvailableActionModel>();
                var returnVal = func(data);
                if (returnVal != default)
                {
                    returnList.Add(returnVal);
                }

                return returnList;
            });
        }
        
        /// <summary>
        /// Registers For.BreakSubs with the subroutine indexes func lists for this card; null adds
        /// nothing, and the list order is passed through unchanged.
        /// </summary>
        public CardStrategyHint PrioritiseSubsToBreak(Func<BreakSubroutinesHintData, List<int>?> func)
        {
            mCardStrategyHints.AddHintFunction(For.BreakSubs,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is BreakSubroutinesHintData breakSubroutinesHintData)
                    {
                        if (breakSubroutinesHintData.ThisCard.Info.Title == mCardName)
                        {
                            var cardSubIndexes =
                                func(breakSubroutinesHintData);
                            if (cardSubIndexes != null)
                            {
                                returnList.Add(new HintResult
                                {
                                    IntList = cardSubIndexes
                                });
                            }
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.BreakSubs?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Boolean under For.AdditionalRunRequirement; ability data without an invocation or source
        /// card produces an empty list.
        /// </summary>
        public CardStrategyHint HasAdditionalRunRequirement(Func<AbilityHintData, bool> func)
        {
            mCardStrategyHints.AddHintFunction(For.AdditionalRunRequirement, data =>
            {
                var returnList = new List<HintResult>();
                if (data is AbilityHintData abilityHintData)
                {
                    if (abilityHintData.AbilityInvocationData?.SourceCard?.Info.Title == mCardName)
                    {
                        returnList.Add(new HintResult()
                        {
                            BooleanValue = func(abilityHintData)
                        });
                    }
                }
                else
                {
                    throw new NotImplementedException($"{data.GetType()} was hinted For.AdditionalRunRequirement?");
                }

                return returnList;
            });

            return this;
        }
        
        /// <summary>
        /// Returns the card type func chooses for this card's ability under For.CardTypeChoice.
        /// </summary>
        public CardStrategyHint ChooseCardType(Func<AbilityHintData, CardType> func)
        {
            mCardStrategyHints.AddHintFunction(For.CardTypeChoice, data =>
            {
                var returnList = new List<HintResult>();
                if (data is AbilityHintData abilityHintData)
                {
                    if (abilityHintData.AbilityInvocationData.SourceCard.Info.Title == mCardName)
                    {
                        returnList.Add(new HintResult()
                        {
                            CardType = func(abilityHintData)
                        });
                    }
                }
                else
                {
                    throw new NotImplementedException($"{data.GetType()} was hinted For.AdditionalRunRequirement?");
                }

                return returnList;
            });

            return this;
        }
        
        /// <summary>
        /// Single-card choice under For.CardsChoice; the result is always added, holding one
        /// instance or none.
        /// </summary>
        public CardStrategyHint ChooseCard(Func<CardChoiceForAbilityHintData, CardInstance?> func)
        {
            mCardStrategyHints.AddHintFunction(For.CardsChoice, data =>
            {
                var returnList = new List<HintResult>();
                if (data is CardChoiceForAbilityHintData abilityHintData)
                {
                    if (abilityHintData.AbilityInvocationData.SourceCard.Info.Title == mCardName)
                    {
                        var chosenInstances = new List<CardInstance>();
                        var chosenInstance = func(abilityHintData);
                        // A null choice still produces a result, with an empty CardInstances list.
                        if (chosenInstance != null)
                        {
                            chosenInstances.Add(chosenInstance);
                        }
                        
                        returnList.Add(new HintResult
                        {
                            CardInstances = chosenInstances
                        });
                    }
                }
                else
                {
                    throw new NotImplementedException($"{data.GetType()} was hinted For.CardChoice?");
                }

                return returnList;
            });

            return this;
        }
        
        /// <summary>
        /// Multi-card choice under For.CardsChoice; func's list is stored directly, so a null
        /// return yields a result with null CardInstances.
        /// </summary>
        public CardStrategyHint ChooseCards(Func<CardChoiceForAbilityHintData, List<CardInstance>?> func)
        {
            mCardStrategyHints.AddHintFunction(For.CardsChoice, data =>
            {
                var returnList = new List<HintResult>();
                if (data is CardChoiceForAbilityHintData abilityHintData)
                {
                    if (abilityHintData.AbilityInvocationData.SourceCard.Info.Title == mCardName)
                    {
                        returnList.Add(new HintResult
                        {
                            CardInstances = func(abilityHintData)
                        });
                    }
                }
                else
                {
                    throw new NotImplementedException($"{data.GetType()} was hinted For.CardChoice?");
                }

                return returnList;
            });

            return this;
        }
        
        /// <summary>
        /// Card ordering under For.OrderCards; the list func returns is taken as the order.
        /// </summary>
        public CardStrategyHint ChooseCardOrder(Func<CardChoiceForAbilityHintData, List<CardInstance>?> func)
        {
            mCardStrategyHints.AddHintFunction(For.OrderCards, data =>
            {
                var returnList = new List<HintResult>();
                if (data is CardChoiceForAbilityHintData abilityHintData)
                {
                    if (abilityHintData.AbilityInvocationData.SourceCard.Info.Title == mCardName)
                    {
                        returnList.Add(new HintResult
                        {
                            CardInstances = func(abilityHintData)
                        });
                    }
                }
                else
                {
                    throw new NotImplementedException($"{data.GetType()} was hinted For.OrderCards?");
                }

                return returnList;
            });

            return this;
        }

        /// <summary>
        /// Registers For.ResolveSubs with the card and subroutine index func picks; both tuple
        /// parts are stored as returned, including a null card.
        /// </summary>
        public CardStrategyHint ChooseSubroutineToResolve(Func<ResolveSubroutinesHintData, (CardInstance?, int)> func)
        {
            mCardStrategyHints.AddHintFunction(For.ResolveSubs,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is ResolveSubroutinesHintData resolveSubroutinesHintData)
                    {
                        if (resolveSubroutinesHintData.AbilityInvocationData.SourceCard.Info.Title == mCardName)
                        {
                            var subWithIndex =
                                func(resolveSubroutinesHintData);
                            returnList.Add(new HintResult()
                            {
                                CardInstance = subWithIndex.Item1,
                                SimpleIndex = subWithIndex.Item2
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.ResolveSubs?");
                    }

                    return returnList;
                });

            return this;
        }
        
        /// <summary>
        /// Multi-server choice under For.ServerChoice; func's list, possibly null, is stored as
        /// returned.
        /// </summary>
        public CardStrategyHint ChooseServers(Func<ServerChoiceForAbilityHintData, List<Server>?> func)
        {
            mCardStrategyHints.AddHintFunction(For.ServerChoice,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is ServerChoiceForAbilityHintData serverChoiceForAbilityHintData)
                    {
                        if (serverChoiceForAbilityHintData.AbilityInvocationData.SourceCard.Info.Title == mCardName)
                        {
                            var chosenServers =
                                func(serverChoiceForAbilityHintData);
                            returnList.Add(new HintResult
                            {
                                Servers = chosenServers
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.ServerChoice?");
                    }

                    return returnList;
                });

            return this;
        }
        
        /// <summary>
        /// Single-server choice, also under For.ServerChoice; a null server is still returned as a
        /// result.
        /// </summary>
        public CardStrategyHint ChooseServer(Func<ServerChoiceForAbilityHintData, Server?> func)
        {
            mCardStrategyHints.AddHintFunction(For.ServerChoice,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is ServerChoiceForAbilityHintData serverChoiceForAbilityHintData)
                    {
                        if (serverChoiceForAbilityHintData.AbilityInvocationData.SourceCard.Info.Title == mCardName)
                        {
                            var chosenServer =
                                func(serverChoiceForAbilityHintData);
                            returnList.Add(new HintResult
                            {
                                Server = chosenServer
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.ServerChoice?");
                    }

                    return returnList;
                });

            return this;
        }
        
        /// <summary>
        /// Registers For.SimpleChoice with the option index func returns for this card's ability.
        /// </summary>
        public CardStrategyHint ChooseSimple(Func<SimpleChoiceForAbilityHintData, int> func)
        {
            mCardStrategyHints.AddHintFunction(For.SimpleChoice,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is SimpleChoiceForAbilityHintData simpleChoiceForAbilityHintData)
                    {
                        if (simpleChoiceForAbilityHintData.AbilityInvocationData.SourceCard.Info.Title == mCardName)
                        {
                            var chosenChoice =
                                func(simpleChoiceForAbilityHintData);
                            returnList.Add(new HintResult
                            {
                                SimpleIndex = chosenChoice
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.SimpleChoice?");
                    }

                    return returnList;
                });

            return this;
        }
        
        /// <summary>
        /// Registers For.NumericChoice with the number func returns for this card's ability.
        /// </summary>
        public CardStrategyHint ChooseNumeric(Func<NumericChoiceForAbilityHintData, int> func)
        {
            mCardStrategyHints.AddHintFunction(For.NumericChoice,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is NumericChoiceForAbilityHintData numericChoiceForAbilityHintData)
                    {
                        if (numericChoiceForAbilityHintData.AbilityInvocationData.SourceCard.Info.Title == mCardName)
                        {
                            var chosenChoice =
                                func(numericChoiceForAbilityHintData);
                            returnList.Add(new HintResult
                            {
                                IntValue = chosenChoice
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException($"{data.GetType()} was hinted For.NumericChoice?");
                    }

                    return returnList;
                });

            return this;
        }

        /// <summary>
        /// Registers For.OverrideBFSResponseSession: when checkFunc accepts a session and response
        /// pair, the result carries overrideFunc itself for the caller to apply.
        /// </summary>
        public CardStrategyHint OverrideBFSSessionResponseIf(Func<GameSession, DecisionResponse, bool> checkFunc,
            Func<GameSession, DecisionResponse, GameSession> overrideFunc)
        {
            mCardStrategyHints.AddHintFunction(For.OverrideBFSResponseSession,
                (data) =>
                {
                    var returnList = new List<HintResult>();
                    if (data is SessionResponseHintData sessionResponseHintData)
                    {
                        var session = sessionResponseHintData.Session;
                        var response = sessionResponseHintData.Response;
                        if (checkFunc(session, response))
                        {
                            // This card's title is not checked; any hint function registered this
                            // way answers for every session and response pair its check accepts.
                            returnList.Add(new HintResult()
                            {
                                SessionResponseOverride = overrideFunc
                            });
                        }
                    }
                    else
                    {
                        throw new NotImplementedException(
                            $"{data.GetType()} was hinted For.OverrideBFSResponseSession?");
                    }

                    return returnList;
                });

            return this;
        }
    }
}
