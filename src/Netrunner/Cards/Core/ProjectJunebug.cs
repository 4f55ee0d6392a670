/*
 * Makes the card advanceable. On access with tokens, an optional nested 1-credit cost deals net
 * damage of twice the token count if paid.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class ProjectJunebug : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();

            CardDefinitionUtilities.Instruction_NestedCreditCost(AddTriggeredAbility(EventTrigger.OnAccessed)
                .Optional()
                .AbilityCondition(data => data.SourceCard.AdvancementTokens > 0),
                1)
            .IfPaid()
                .Instruction()
                .Effects(data => new DamageEffect(2 * data.SourceCard.AdvancementTokens, DamageType.Net));
        }
    }
}
