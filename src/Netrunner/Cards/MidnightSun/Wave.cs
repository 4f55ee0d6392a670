/*
 * When rezzed during a run on its server, searches the deck for one harmonic ice, reveals it and
 * adds it to hand. Its subroutine gains the Corporation one credit per rezzed installed harmonic
 * card.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Wave : CardRules
    {
        public override void OnInstantiate()
        {
            // The search accepts only cards that are ICE and have the harmonic subtype in their
            // final subtypes. The reveal-and-add step wraps the search instruction.
            CardDefinitionUtilities.Instruction_RevealAndAddSearchedCardToHand(CardDefinitionUtilities.Instruction_SearchDeckForOneCard(
                    AddTriggeredAbility(EventTrigger.OnRez)
                        .TriggerCondition(data => data.GameState.CurrentServer == data.SourceCard.Server),
                    (data, card) => card.Info.Type == CardType.ICE && card.GetFinalSubtypes().Contains(Subtype.Harmonic)
                    ));

            // Example: two rezzed installed harmonic cards gain the Corporation 2 credits, and
            // none gains 0.
            AddSubroutineAbility("Gain 1credit for each rezzed piece of harmonic ice").Instruction().Effects(data =>
                    new GainCreditsEffect(PlayerSide.Corporation, data.GameState.GetInstalledCorpCards().Where(c => c.GetFinalSubtypes().Contains(Subtype.Harmonic) && c.CardState == CardState.Rezzed).Count()));
        }
    }
}
