/*
 * Defines an event that gains 4 credits when played. It also has an always-active, optional
 * trigger that gains 2 credits when the card is trashed from the grip or the stack.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class StrikeFund : CardRules
    {
        /// <summary>
        /// The zone test reads OriginalCard's zone, so only a grip or stack origin qualifies; a
        /// trash from any other zone gives no credits.
        /// </summary>
        public override void OnInstantiate()
        {
            // Gain 4 <c>
            AddPlayAbility()
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 4));
            
            // When this is trashed from your grip or the stack:
            // You may gain 2 <c>.
            AddTriggeredAbility(new []{EventTrigger.OnTrashed})
                .AlwaysActive()
                .TriggerCondition(data => data.TriggerParameters.OriginalCard.Zone == CardInstanceZoneType.Grip ||
                                          data.TriggerParameters.OriginalCard.Zone == CardInstanceZoneType.Stack)
                .Optional()
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 2));
        }
    }
}
