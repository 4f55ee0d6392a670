using Netrunner.Engine;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Project Vacheron
    /// * Agenda {PointValues 1}
    /// Untranslated text from reference DB:  
    /// If this card is moved to The Runner's score area from anywhere other than Archives, place 4 agenda counters on it.
    /// During your turn, move 1 agenda counter from this card to The Corporation's score area.
    /// This card is worth 0 agenda points while in The Runner's score area.
    /// </summary>
    public class ProjectVacheron : CardRules
    {
        public override void OnInstantiate()
        {
            // Watches pending effects for this card moving into the Runner's score area and adds
            // counters alongside the move.
            AddTriggeredInterruptAbility()
                .AlwaysActive()
                .RelevanceCondition(IsRelevant)
                .Instruction()
                .Effects(GenerateReplacementEffect);

            // At each Runner turn start, while in the Runner's score area with counters left,
            // moves one agenda counter off this card with no destination card.
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin)
                .TriggerCondition(data => data.SourceCard.AgendaCounters > 0)
                .TriggerCondition(data => data.SourceCard.Zone == CardInstanceZoneType.RunnerScorePile)
                .ActiveInZone(CardInstanceZoneType.RunnerScorePile)
                .Instruction()
                .Effects(data => new MoveCounterEffect(1, CounterType.Agenda, data.SourceCard, null));

            // Null leaves the point value as otherwise worked out; 0 overrides it only while
            // IsWorthZero holds.
            AddStaticAbility_AlwaysActive(card => new SetAgendaPointState(pData => IsWorthZero(pData) ? 0 : (int?) null));
        }

        /// <summary>
        /// Returns true iff there exists an effect in the list that:
        ///    1. Moves 1 or more cards (specifically, this card) to the Runner's Score Area
        ///    2. That card is not currently in Archives
        /// </summary>
        private bool IsRelevant(AbilityInvocationData data, List<RulesEffect> effects)
        {
            return effects.Any(e => IsEffectReplaceable(data.SourceCard, e));
        }

        private RulesEffect[] GenerateReplacementEffect(AbilityInvocationData data)
        {
            ReplacementEffect replacementEffect = new ReplacementEffect()
            {
                EffectReplacementFunc = ReplaceMove
            };
            // Wraps ReplaceMove in a replacement effect that is created when this interrupt
            // resolves.
            CreateInstantReplacementEffectEffect createInstantReplacementReplacementsEffect = 
                new CreateInstantReplacementEffectEffect()
                {
                    NewReplacementEffect = replacementEffect
                };
            return new[] { createInstantReplacementReplacementsEffect };
        }

        private ReplacementEffect.ReplacementResult ReplaceMove(ReplacementEffect thisEffect, RulesEffect effect, out List<RulesEffect> newEffects)
        {
            newEffects = null;
            // Rechecked because the replacement is handed any effect, not just the one IsRelevant
            // matched.
            if (IsEffectReplaceable(thisEffect.SourceCard, effect))
            {
                // Single() throws unless the move lands exactly one card in its new zone.
                newEffects = new List<RulesEffect>()
                {
                    // Put 4 agenda counters on Project Vacheron in its new zone
                    new MoveCounterEffect(4, 
                        CounterType.Agenda, 
                        null, 
                        ((MoveCardsEffect)effect).CardsInNewZone.Single()),
                };
            }

            // Returns NoChange in both branches; only newEffects differs between them.
            return ReplacementEffect.ReplacementResult.NoChange;
        }

        /// <summary>
        /// Returns true if the effect moves this card to the Runner's score area from anywhere other than Archives.
        /// </summary>
        private bool IsEffectReplaceable(CardInstance cardDoingTheReplacing, RulesEffect effect)
        {
            if (effect is MoveCardsEffect moveCardsEffect)
            {
                foreach (CardInstance card in moveCardsEffect.CardsToMove)
                {
                    bool sameCard = card == cardDoingTheReplacing;
                    bool moveToRunnerScorePile = moveCardsEffect.TargetZone == CardInstanceZoneType.RunnerScorePile;
                    // Reads the zone the card is leaving, so a steal out of Archives gives no
                    // counters.
                    bool currentLocNotArchives = card.Zone != CardInstanceZoneType.Archives;

                    if (sameCard && moveToRunnerScorePile && currentLocNotArchives)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Determines whether or not the card is worth zero points or not.
        /// The card is worth zero if it is in the Runner's score pile, and it has an agenda counter.
        /// </summary>
        private bool IsWorthZero(SetAgendaPointState.PredicateData pData)
        {
            bool sourceCardIsPointValueModified = pData.CardSource == pData.CardToModify;
            // Worth 0 only in the Runner's score area and only while a counter remains; after the
            // last counter moves off, the usual value applies again.
            bool hasCorrectZone = pData.CardToModify.Zone == CardInstanceZoneType.RunnerScorePile;
            bool hasItsOwnCounter = pData.CardToModify.AgendaCounters > 0;

            return sourceCardIsPointValueModified && hasCorrectZone && hasItsOwnCounter;
        }
    }
}
