/*
 * Before the game starts, sets the game state's bad publicity to 1, replacing any earlier value.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.OrderAndChaos
{
    public class ValenciaEstevezTheAngelofCayambe : CardRules
    {
        public override void DoPregameSetup(CardInstance card)
        {
            card.GameState.BadPublicity = 1;
        }
    }
}
