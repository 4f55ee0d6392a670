/*
 * One triggered ability listens for both other-scored and other-stolen events and deals 1 net
 * damage on either.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class JintekiPersonalEvolution : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherScored, EventTrigger.OnOtherStolen).Instruction().Effects(data => new DamageEffect(1, DamageType.Net));
        }
    }
}
