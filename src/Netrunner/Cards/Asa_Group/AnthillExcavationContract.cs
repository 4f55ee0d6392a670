/*
 * Defines a card that loads 8 credits onto itself when rezzed, then at each Corporation turn start
 * takes 4 of them and draws 1 card, and is trashed once its credits run out.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Asa_Group {
    public class AnthillExcavationContract : CardRules {
        public override void OnInstantiate() {
            ConfirmNoRezBeforeStartOfTurn = true;
            LoadCredits(EventTrigger.OnRez, 8);
            WhenCreditsEmpty()
                .Instruction()
                .Effects( data => new RulesEffect[]
                    { new TrashEffect(data.SourceCard) } );
            // Taking 4 from 8 empties the card on the second turn start, which fires the trash
            // instruction above.
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin )
                .AutoTrigger( AutoTriggerStep.GainCredits )
                .Instruction()
                .Effects( data => new TakeCreditsFromCardEffect(PlayerSide.Corporation, 4, data.SourceCard) )
                .Instruction()
                .Effects( data => new DrawCardsEffect(PlayerSide.Corporation, 1));
        }
    }
}
