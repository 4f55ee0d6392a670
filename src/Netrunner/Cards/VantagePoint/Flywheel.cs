/*
 * Calls Whir twice, which gives this ice two identical subroutines.
 */
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
    public class Flywheel : CardRules
    {
        public override void OnInstantiate()
        {  
            Whir();
            Whir();
        }

        /// <summary>
        /// The subroutine gains the Corp 1 credit and then offers an optional draw; the last
        /// lambda, which checks that R&amp;D has any card, is passed along with the draw option.
        /// </summary>
        void Whir()
        {
            CardDefinitionUtilities.Instruction_OptionalEffect(
                AddSubroutineAbility("Gain 1{credit}. You may draw 1 card.").Instruction().
                Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 1))
                , PlayerSide.Corporation,
                "draw", "Draw 1 card", data => new DrawCardsEffect(PlayerSide.Corporation, 1), data=> data.GameState.RnD.Deck.Any());
        }

    }
}
