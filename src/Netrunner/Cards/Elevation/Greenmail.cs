/*
 * Gives the Corporation 2 credits when this card is scored and 4 credits when it is forfeited,
 * through two separate unconditional triggered abilities.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation
{
    public class Greenmail : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(new[] { EventTrigger.OnScore })
                .Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2));

            AddTriggeredAbility(new[] { EventTrigger.OnForfeit })
                .Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 4));
        }
    }
}
