/*
 * Taxes Corporation scoring while this card sits in the rig. Three static states add an extra
 * score cost, make this card worth -1 agenda points and forbid forfeiting it. If an agenda not
 * installed this turn is scored, an optional trigger moves this card to the heap and gives the
 * Runner 4 credits and 1 card.
 */
using Netrunner.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class WordontheStreet : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility((CardInstance card) => new WordOnTheStreetAdditionalCostState(card));
            AddStaticAbility((CardInstance card) => new WorthPointsInCorpScoreAreaState(-1));
            AddStaticAbility((CardInstance card) => new CannotForfeitState(card));
            AddTriggeredAbility(new[] { EventTrigger.OnOtherScored }).Optional()
                .TriggerCondition(data => 
                {
                    if(data.SourceCard.Zone != CardInstanceZoneType.Rig)
                    {
                        return false;
                    }

                    CardInstance scored = data.TriggerParameters.SubjectCard;

                    if(scored == null || scored.Info.Type != CardType.Agenda)
                    {
                        return false;
                    }

                    // Agendas installed this turn fall under the additional cost instead, so only
                    // agendas without an InstallRecord this turn pay out.
                    if(data.GameState.TurnHistory.Any<InstallRecord>(ir => ir.InstalledCard == scored))
                    {
                        return false;
                    }

                    return true;
                }).Instruction().Effects(data => 
                {
                    return new RulesEffect[]
                    {
                        new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.Heap, false),
                        new GainCreditsEffect(PlayerSide.Runner, 4),
                        new DrawCardsEffect(PlayerSide.Runner, 1)
                    };
                });
        }

        /// <summary>
        /// Builds the extra score cost; each failed check returns null instead of a list.
        /// </summary>
        public class WordOnTheStreetAdditionalCostState : StateEffect
        {
            private readonly CardInstance mOwnerCard;

            public WordOnTheStreetAdditionalCostState(CardInstance owner)
            {
                Owner = owner;
                mOwnerCard = owner;
            }

            /// <summary>
            /// The cost applies only while this card is in the rig and context is an agenda with an
            /// InstallRecord this turn.
            /// </summary>
            public override List<AdditionalCost> GetAdditionalCostModifier(CardInstance context, Server server)
            {
                if(mOwnerCard.Zone != CardInstanceZoneType.Rig)
                {
                    return null;
                }

                if(context == null || context.Info.Type != CardType.Agenda)
                {
                    return null;
                }

                if (!GameState.TurnHistory.Any<InstallRecord>(ir => ir.InstalledCard == context))
                {
                    return null;
                }

                // Captured by the lambdas below. Min and Max of 1, with SelectionFunc returning
                // only this card, force the choice, and CanBePaidFunc always reports the cost as
                // payable.
                CardInstance wots = mOwnerCard;
                Costs.EffectCost effect = new Costs.EffectCost
                {
                    Min = 1,
                    Max = 1,
                    CanBePaidFunc = (Costs.EffectCostContext data) => true,
                    SelectionFunc = (Costs.EffectCostContext data) => new List<CardInstance> { wots },
                    EffectsFunc = (Costs.EffectCostContext data, List<CardInstance> cards) =>
                    {
                        return new List<RulesEffect>() {
                                new MoveCardsEffect(wots, CardInstanceZoneType.CorpScorePile)
                            };
                    },
                    Description = $"Add Word on the Street to the Corp's score area as an agenda worth -1 agenda points"
                };

                // Wrapped as a Score-type AdditionalCost whose Costs holds only this one effect
                // cost, which moves this card into the Corporation's score pile.
                return new List<AdditionalCost> { new AdditionalCost(
                    $"As an additional cost to score an agenda the Corp installed this turn, the Runner must add Word on the Street to the Corp's score area as an agenda worth -1 agenda points (cannot be forfeited).",
                    SpendingType.Score, new Costs() { EffectCosts = new List<Costs.EffectCost> { effect } })};
            }
        }
    }
}
