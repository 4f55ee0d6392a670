/*
 * At the end of the Runner's action phase, checks this turn's history for rezzed ice: with none,
 * this card is trashed; with at least one, a choice is offered between drawing 2 cards and
 * removing 1 tag.
 */
using Netrunner.Engine;
using System;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class UnderdomeIrregulars : CardRules
    {
        public override void OnInstantiate()
        {
            // The two instruction conditions are complementary over the same history, so one
            // branch applies.
            AddTriggeredAbility(EventTrigger.OnRunnerActionPhaseEnd)
                .Instruction()
                .InstructionCondition(data => data.GameState.TurnHistory.None<RezRecord>(r => r.RezzedCard.Info.Type == CardType.ICE))
                .Effects(data => new TrashEffect(data.SourceCard))
                .Instruction()
                .InstructionCondition(data => data.GameState.TurnHistory.Any<RezRecord>(r => r.RezzedCard.Info.Type == CardType.ICE))
                .Options()
                .Option("Draw 2 cards")
                .Instruction_DrawCards(PlayerSide.Runner, 2)
                .Option("Remove 1 tag")
                .Instruction()
                .Effects(data => new RemoveTagEffect(1));
        }
    }
}
