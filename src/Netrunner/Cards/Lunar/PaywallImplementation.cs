using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Lunar
{
    public class PaywallImplementation : CardRules
    {
        /// <summary>
        /// Every successful run counts, on any server, with no per-turn limit.
        /// </summary>
        public override void OnInstantiate()
        {
            // Whenever a run is successful, the Corp gains 1 credit.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 1));
        }
    }
}
