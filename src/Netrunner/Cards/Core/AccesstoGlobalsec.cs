/*
 * Registers one static ability that applies a base link modifier of 1 from this card.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class AccesstoGlobalsec : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new BaseLinkModifierStateEffect(1));
        }
    }
}
