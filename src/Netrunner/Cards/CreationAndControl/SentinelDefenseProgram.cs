/*
 * Defines a Corp card that deals 1 net damage after every core damage event. Other damage types do
 * not trigger it.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class SentinelDefenseProgram : CardRules
        {
            public override void OnInstantiate()
            {
                AddTriggeredAbility(new EventTrigger[]{ EventTrigger.OnDamage})
                    .TriggerCondition((data) => data.TriggerParameters.DamageType == DamageType.Core)
                    .Instruction()
                    .Effects((data) => new DamageEffect(1, DamageType.Net));
            }
        }
    }
}
