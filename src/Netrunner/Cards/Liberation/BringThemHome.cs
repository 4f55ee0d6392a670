/*
 * Playable only if last turn's history holds a Corporation card trashed by the Runner or a stolen
 * agenda. The first play ability reveals two random grip cards and moves them to the stack. A
 * second ability, gated by Threat at level 3, lets the player pay 2 credits to reveal one more
 * random grip card. That card is moved to the stack and the stack is shuffled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class BringThemHome : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data =>
            {
                // A trash only counts if it is attributed to the Runner and the trashed card is a
                // Corporation card.
                var runnerTrashedCorpHistory = data.GameState.LastTurnHistory
                                                   .Any<TrashRecord>(tr => tr.IsAttributedToPlayer(PlayerSide.Runner)
                                                              && tr.TrashedCard.Info.Side == PlayerSide.Corporation);
                var stolenAgendaHistory = data.GameState.LastTurnHistory.Any<AgendaStolenRecord>();
                return runnerTrashedCorpHistory || stolenAgendaHistory;
            });

            AddPlayAbility().Instruction().Effects(data =>
            {
                // The same list feeds both effects, so the cards moved are exactly the cards
                // revealed.
                var cards = data.GameState.GetRandomCardsFromGripUnmodified(2);
                return new RulesEffect[]
                {
                    new RevealEffect(PlayerSide.Corporation, cards),
                    new MoveCardsEffect(cards, CardInstanceZoneType.Stack, true)
                };
            });

            CardDefinitionUtilities.Threat(AddPlayAbility(), 3)
                                   .Instruction_NestedCreditCost(2)
                                   .IfPaid()
                                   .Instruction()
                                   .Effects(data => new RevealEffect(PlayerSide.Corporation,
                                                                     data.GameState.GetRandomCardsFromGripUnmodified(1)))
                                   .Instruction()
                                   .InstructionCondition(data => data.ResolutionHistory
                                                                     .Any<CardsRevealedRecord>(crr => crr.RevealedCards.Any()))
                                   .Effects(data =>
                                   {
                                       // Single expects exactly one reveal record in this
                                       // resolution, the one from the paid step, and that record
                                       // to hold exactly one card.
                                       var crr = data.ResolutionHistory.OfType<CardsRevealedRecord>().Single();
                                       var rci = crr.RevealedCards.Single();
                                       return new RulesEffect[]
                                       {
                                           new MoveCardsEffect(rci, CardInstanceZoneType.Stack, false),
                                           new ShuffleEffect(CardInstanceZoneType.Stack)
                                       };
                                   });
        }
    }
}
