/*
 * Defines an advanceable Corp card. When it is accessed while holding at least one advancement
 * token, it offers an optional 3-credit payment. Only if that payment is made does it deal core
 * damage equal to its advancement tokens.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class CerebralOverwriter : CardRules
        {
            public override void OnInstantiate()
            {
                StaticAbility_CanBeAdvanced();
                CardDefinitionUtilities.Instruction_NestedCreditCost(AddTriggeredAbility(new EventTrigger[]{EventTrigger.OnAccessed})
                    .Optional()
                    .AbilityCondition((data) => data.SourceCard.AdvancementTokens > 0)
                    , 3)
                    .IfPaid()
                    .Instruction()
                    .Effects((data) => new DamageEffect(data.SourceCard.AdvancementTokens, DamageType.Core));
            }
        }
    }
}
