/*
 * Scoring does 2 meat damage, while having it stolen instead adds 1 bad publicity.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class VulcanCoverup : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore).Instruction().Effects((data) => new DamageEffect(2, DamageType.Meat));
            AddTriggeredAbility(EventTrigger.OnStolen).Instruction().Effects((data) => new BadPublicityEffect(1));
        }
    }
}
