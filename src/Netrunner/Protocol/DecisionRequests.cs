/*
 * Defines the decision requests put to a player and checks whether a response answers them. Each
 * override of IsSatisfiedBy first requires the matching response subtype, then checks the choice
 * against the request's limits. The base request accepts any response. WeightedConstraint lists
 * add per-option weight sums to ChooseCardsRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Cards;
using Netrunner.Engine;
namespace Netrunner.Protocol 
{
    public class CreditSource
    {
        public CreditSourceType Type;
        public int Amount = 0;
        
        public int CardId = -1;
    }

    /// <summary>
    /// Weights are indexed by position in a ChooseCardsRequest's OptionIds. The weights of the
    /// chosen options must sum to a value from MinimumSum to MaximumSum, both inclusive.
    /// </summary>
    public class WeightedConstraint
    {
        public string Category;
        public List<int> Weights;
        public int MinimumSum = 0;
        public int MaximumSum;
    }
    public class DecisionRequest
    {
        public PlayerSide DecidingPlayer;
        /// <summary>
        /// The base check accepts any response. Subclasses override it to validate their own
        /// response type.
        /// </summary>
        public virtual bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            return true;
        }
    }

    public class AvailableActionsRequest : DecisionRequest
    {
        public List<AvailableActionModel> Actions = new List<AvailableActionModel>();
        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            if (baseResponse is not AvailableActionsResponse ar)
            {
                return false;
            }

            // The chosen action must equal one of the offered actions, as judged by
            // AvailableActionModel.AreEqual.
            return Actions.Any(a => AvailableActionModel.AreEqual(a, ar.ChosenAction));
        }

        public override string ToString()
        {
            return "AvailableActionsRequest: " + string.Join(',', Actions.Select(a => a.Type.ToString()));
        }
    }

    public class ChooseCardsRequest : DecisionRequest
    {
        public ChooseCardsRequestReason Reason; 
        public List<int> OptionIds;
        public int MinToChoose;
        public int MaxToChoose;
        public bool AllowDuplicates;
        public List<WeightedConstraint> Constraints;

        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            if (baseResponse is not ChooseCardsResponse cr)
            {
                return false;
            }

            // Both count bounds are inclusive.
            bool satisfiedCount = cr.ChosenCards.Count >= MinToChoose && cr.ChosenCards.Count <= MaxToChoose;
            bool satisfiedOptions = !cr.ChosenCards.Any(c => !OptionIds.Contains(c));
            
            // for each distinct option id in chosencards, the number of occurrences in ChosenCards must be <= the number
            // of occurrences in OptionIds, unless AllowDuplicates is set to true
            bool satisfiedNoDuplicates = AllowDuplicates || cr.ChosenCards.Distinct().All(distinctId =>
                cr.ChosenCards.Count(i => i == distinctId) <= OptionIds.Count(i => i == distinctId));
            
            // Each chosen id maps to its first position in OptionIds, so repeated ids share one
            // weight. For example, OptionIds [5, 5, 7] with weights [2, 2, 3] and chosen [5, 7]
            // map to indices 0 and 2, which sum to 5.
            List<int> weightedIndices = cr.ChosenCards.Select(id=>OptionIds.IndexOf(id)).ToList();
            //In most cases, the constraints are share variables, so we just evaluate each of them in turn to check.
            if (Constraints != null && satisfiedOptions)
            {
                
                // This runs only when every chosen id is in OptionIds, so no index is -1 here. Any
                // constraint out of its range rejects at once, before the other checks are
                // combined.
                foreach (WeightedConstraint constraint in Constraints)
                {
                    int sum = weightedIndices.Select(index => constraint.Weights[index]).Sum();
                    if (sum < constraint.MinimumSum || sum > constraint.MaximumSum)
                    {
                        return false;
                    }
                }   
            }
            
            return satisfiedCount && satisfiedOptions && satisfiedNoDuplicates;
        }
        
        public override string ToString()
        {
            return "ChooseCardsRequest: " + string.Join(',', OptionIds.Select(o => o.ToString()));
        }
    }
    
    public class JackOutOrContinueDecisionRequest : DecisionRequest
    {
        public bool CanJackOut;
        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            // Continue is always accepted. JackOut is accepted only when CanJackOut is set.
            return baseResponse is JackOutOrContinueDecisionResponse joc && !(joc.Choice == JackOutDecision.JackOut &&
                     !CanJackOut);
        }
    }

    public class NumericDecisionRequest : DecisionRequest
    {
        public int Minimum;
        public int Maximum;
        public bool PreferCounterUi;
        public int MaxRunnerLinkIfTracing;
        public List<int> Exclusions;

        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            // Value must lie from Minimum to Maximum inclusive and must not appear in Exclusions,
            // which may be null.
            return baseResponse is NumericDecisionResponse nr && nr.Value >= Minimum && nr.Value <= Maximum &&
                   (Exclusions == null || !Exclusions.Contains(nr.Value));
        }

        public override string ToString()
        {
            return $"{nameof(NumericDecisionRequest)}: ({Minimum}-{Maximum}{(Exclusions != null && Exclusions.Count > 0 ? " except " + string.Join(", ", Exclusions) : "")})";
        }
    }

    public class SelectSimpleOptionRequest : DecisionRequest
    {
        public List<string> Options;
        public List<bool> EnabledOptions;
        public int Minimum;
        public int Maximum;
        
        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            if (baseResponse is not SelectSimpleOptionResponse sr)
            {
                return false;
            }

            // A Maximum of 0 means there is no upper limit on how many indices are chosen.
            if (sr.ChosenIndices.Count < Minimum || (sr.ChosenIndices.Count > Maximum && Maximum != 0))
            {
                return false;
            }
            // Each index must lie within Options and be enabled. EnabledOptions is read at the
            // same index, so it runs parallel to Options.
            return sr.ChosenIndices.All(i => i >= 0 && i < Options.Count && EnabledOptions[i]);
        }
        
        public override string ToString()
        {
            return "SelectSimpleOptionRequest: " + string.Join(',', Options.Select(o => o.ToString()));
        }
    }
    
    public class SelectSubroutinesRequest: DecisionRequest
    {
        /// <summary>
        /// Cards and OptionsPerCard are parallel lists: OptionsPerCard[i] lists the indices that
        /// can be chosen on Cards[i].
        /// </summary>
        public List<int> Cards;
        public List<List<int>> OptionsPerCard;
        public int Minimum;
        public int Maximum;
        public List<int> MaxBreakSet;
        public int MaxBreaksFromSet;
        
        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            if (baseResponse is not SelectSubroutinesResponse sr)
            {
                return false;
            }

            if (sr.ChosenCards == null)
            {
                return false;
            }
            
            if (sr.ChosenIndices == null)
            {
                return false;
            }
            
            // MaxBreakSet caps how many chosen indices, across all cards, may fall within the set,
            // at most MaxBreaksFromSet.
            if (MaxBreakSet != null)
            {
                if (sr.ChosenIndices.Count(i => MaxBreakSet.Contains(i)) > MaxBreaksFromSet)
                {
                    return false;
                }
            }

            
            // ChosenCards and ChosenIndices are read as pairs, so their lengths must match.
            if (sr.ChosenCards.Count != sr.ChosenIndices.Count)
            {
                return false;
            }

            if (sr.ChosenIndices.Count < Minimum)
            {
                return false;
            }

            // As with simple options, a Maximum of 0 means unbounded.
            if (sr.ChosenIndices.Count > Maximum && Maximum != 0)
            {
                return false;
            }

            // Each (card, index) pair is checked against that card's options. For example, Cards
            // [10, 11] with OptionsPerCard [[0, 1], [2]] accept (11, 2) and reject (10, 2).
            for (int i = 0; i < sr.ChosenIndices.Count; i++)
            {
                int card = sr.ChosenCards[i];
                int index = sr.ChosenIndices[i];

                int cardIndex = Cards.IndexOf(card);
                if (cardIndex == -1)
                {
                    return false;
                }
                Asserts.True(cardIndex < OptionsPerCard.Count, "The cards and options arrays should always be the same length");
                if (!OptionsPerCard[cardIndex].Contains(index))
                {
                    return false;
                }
            }

            return true;
        }
        
        public override string ToString()
        {
            return "SelectSubroutinesRequest: " + string.Join(',', Cards.Select(c => c.ToString()));
        }
    }

    public class SelectCardNameRequest : DecisionRequest
    {
        public List<string> ProhibitedCardNames;
        public CardType CardTypeRestriction;
        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            if (baseResponse is not SelectCardNameResponse cr)
            {
                return false;
            }

            // The name must resolve to a card in the session's card database.
            CardInfo info = gameSession.CardDatabase.GetCardInfoFromName(cr.Name);
            if (info == null)
            {
                return false;
            }

            // CardType.None lifts the type restriction.
            if (info.Type != CardTypeRestriction && CardTypeRestriction != CardType.None)
            {
                return false;
            }

            // A null ProhibitedCardNames list prohibits nothing.
            if (ProhibitedCardNames?.Contains(cr.Name) == true)
            {
                return false;
            }

            return true;
        }
        
        public override string ToString()
        {
            return "SelectCardNameRequest: " + string.Join(',', ProhibitedCardNames.Select(c => c.ToString()));
        }

    }

    public class ChooseCardTypeRequest : DecisionRequest
    {
        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            // Any ChooseCardTypeResponse is accepted.
            return baseResponse is ChooseCardTypeResponse;
        }
    }

    public class SelectServerRequest : DecisionRequest
    {
        public List<int> OptionIds;
        public List<bool> EnabledOptions;
        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            // Only the response type is checked; OptionIds and EnabledOptions are not consulted
            // here.
            return baseResponse is SelectServerResponse;
        }
    }

    public class ChooseNextAccessRequest : DecisionRequest
    {
        public int AccessedServerId;
        public List<NextAccessChoiceType> AvailableTypes;
        public List<int> KnownCardIds;
        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            if (baseResponse is not ChooseNextAccessResponse cnar)
            {
                return false;
            }

            if (!AvailableTypes.Contains(cnar.ChoiceType))
            {
                return false;
            }

            // A KnownCard choice must also name an id in KnownCardIds. Other choice types ignore
            // KnownCardId.
            if (cnar.ChoiceType == NextAccessChoiceType.KnownCard && !KnownCardIds.Contains(cnar.KnownCardId))
            {
                return false;
            }

            return true;
        }
    }
}
