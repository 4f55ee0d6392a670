/*
 * Whenever another card is scored, this card may deal 1 core damage.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class SalvoTesting : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherScored).Optional()
                .Instruction().Effects((data) => new DamageEffect(1, DamageType.Core));
        }
    }
}
