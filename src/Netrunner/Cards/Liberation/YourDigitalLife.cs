/*
 * The play ability gives the Corporation credits equal to the number of cards in HQ; for example,
 * 4 cards gives 4 credits.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class YourDigitalLife : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, data.GameState.HQ.Hand.Count));
        }
    }
}
