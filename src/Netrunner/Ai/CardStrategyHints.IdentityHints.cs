/*
 * Supplies the AI's answers to prompts from Identity1, Identity2 and Identity3 abilities.
 * Depending on the prompt, a method narrows the card options, decides whether an ability action is
 * worth offering, picks one card, or returns a simple-choice value. Each method reads the
 * GameState carried in its hint-data argument and hands the judgement to evaluators on
 * CardStrategyHints, such as GetBestTrashChoice, IsScoringServer and
 * IsApproachingAnyCriticalServer.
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
        private List<CardInstance> Identity1AbilityOptionsFilter(CardChoiceForAbilityHintData data)
        {
            // When new trees are not allowed, options are de-duplicated by title, keeping the
            // first instance of each title in original order, so three copies of one card plus one
            // other card yield two choices.
            if (!AreNewTreesAllowed)
            {
                var choices = new List<CardInstance>();
                foreach (var distinctTitle in data.CardInstances.Select(c => c.Info.Title).Distinct().ToList())
                {
                    choices.Add(data.CardInstances.First(c => c.Info.Title == distinctTitle));
                }
                return choices;
            }
            else
            {
                // Otherwise the options shrink to the single best non-agenda card to move to HQ,
                // or to an empty list when the helper returns null.
                var result = this.GetBestNonAgendaCardToMoveToHQOrNull(data.GameState, data.CardInstances, true);
                if (result != null)
                {
                    return new List<CardInstance> { result };
                }
                return new List<CardInstance>();
            }
        }

        private bool Identity1AbilityInvokeAvailableFilter(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // The ability is offered when the action serves a scoring upgrade or when any critical
            // server is being approached.
            return data.ForPurposes.Contains(For.ScoringUpgrade) || this.IsApproachingAnyCriticalServer(data.GameState, true);
        }

        private CardInstance Identity1AbilityOptionHandler(CardChoiceForAbilityHintData data)
        {
            // Only the first card's side is checked, so indexing fails on an empty list and a
            // mixed list is treated by its first card. Runner-side cards go to the grip pick and
            // corporation cards to the Archives-to-R&D pick.
            if (data.CardInstances[0].Info.Side != PlayerSide.Corporation)
            {
                return this.GetBestCardToAddToGrip(data.GameState, data.CardInstances, PlayerSide.Corporation);
            }
            else
            {
                return this.GetBestCardToMoveFromArchivesToRnD(data.GameState, data.CardInstances, true);
            }
        }

        private int Identity1SimpleChoiceOptionIndexHandler(SimpleChoiceForAbilityHintData data)
        {
            // Index 0 is returned whenever any option is labelled Decline, whichever option
            // carries that label.
            if (data.SimpleOptions.Any(so => so.Item2 == "Decline"))
            {
                return 0;
            }
            else if (data.AbilityInvocationData != null)
            {
                // With invocation data, 0 is returned only when the target is judged best on top
                // of R&D; otherwise 1 is returned.
                if (this.GetWhetherRndTopOrBottom(data.GameState, data.AbilityInvocationData.GetTarget()) != TopOrBottom.Top)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // Without invocation data, the first option's stored value (Item1) is returned,
                // not its position.
                return data.SimpleOptions[0].Item1;
            }
        }

        private bool Identity2CardUsefulBeLargerForced(CardSpecificHintData data)
        {
            // True when an installed corp card is an agenda or hostile card with more than two
            // advancements left below its limit (limit 5 with 2 tokens leaves 3), or when a card
            // is useful for over-advancing.
            return data.GameState.GetInstalledCorpCards().Any(card => (((card.Info.Type == CardType.Agenda || card.GetFinalSubtypes().Contains(Subtype.Hostile)) && this.GetAdvancementLimit(data.GameState, card) - card.AdvancementTokens > 2) || IsCardUsefulFor(data.GameState, card, For.OverAdvance)));
        }

        private bool Identity2ScoringOrRunningTowardsFilter(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Needs a trashable installed runner card and bad publicity above 1, or above 0 while
            // the corporation's hand is overfull.
            return !(GetBestTrashChoiceOrNull(data.GameState, data.GameState.GetInstalledRunnerCards(), PlayerSide.Corporation, ChooseCardsRequestReason.None) == null) && (data.GameState.BadPublicity > 1 || (data.GameState.BadPublicity > 0 && IsHandOverfull(data.GameState, PlayerSide.Corporation)));
        }

        private CardInstance Identity2BackBurnerSomeCardPersistentFilter(CardChoiceForAbilityHintData data)
        {
            // Picks from the offered cards with the corporation-side trash evaluator and no
            // request reason.
            return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Corporation, false, ChooseCardsRequestReason.None);
        }

        private int Identity2DecideToRemoveBadPublicityCostOption(SimpleChoiceForAbilityHintData data)
        {
            // With no bad publicity, 0 is returned.
            if (data.GameState.BadPublicity < 1)
            {
                return 0;
            }
            else if (data.GameState.BadPublicity == 1)
            {
                // With exactly one bad publicity, 1 is returned only if no installed runner card
                // is still useful, including when none is installed.
                if (!data.GameState.GetInstalledRunnerCards().Any(c => !this.IsInstalledCardObsolete(data.GameState, c)))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // With more than one bad publicity, resources are ignored, and 1 is returned when
                // every non-resource runner card is obsolete.
                if (!data.GameState.GetInstalledRunnerCards().Any(c => c.Info.Type != CardType.Resource && !this.IsInstalledCardObsolete(data.GameState, c)))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        private bool Identity2ClickToSeeScoreServerAvailable(AvailableActionsActionSpecificForPurposesHintData data)
        {
            return IsScoringServer(data.GameState, data.AvailableAction.Server);
        }

        private bool Identity3ProvidesClearnessAboutCurrentlyApproaching(AvailableActionsActionSpecificForPurposesHintData data)
        {
            return IsApproachingAnyCriticalServer(data.GameState, false);
        }

        private bool Identity3ClickToSeeScoreAvailable(AvailableActionsActionSpecificForPurposesHintData data)
        {
            return IsScoringServer(data.GameState, data.AvailableAction.Server);
        }

        private int Identity3YesDrawVsNoDrawChoiceHandler(SimpleChoiceForAbilityHintData data)
        {
            // Returns 0 when drawing one card helps the corporation right now, and 1 otherwise.
            return IsDrawEffectHelpfulRightNow(data.GameState, PlayerSide.Corporation, 1, 0, 0) ? 0 : 1;
        }
    }
}
