/*
 * Holds up to 2 recurring credits, which can only pay for abilities tagged Basic_ShakeTag. The
 * card can also be trashed to prevent meat damage.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class CrashSpace : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance) => 2;

        public override void OnInstantiate()
        {
            // The cost is trashing this card, and it prevents up to 3 damage of the Meat type
            // only.
            PaidInterruptAbility_PreventTypedDamage(Costs.TRASH, 3, new[] { DamageType.Meat });
            // Hosted credits may pay only when the spending type is Use and the ability being paid
            // for carries the Basic_ShakeTag tag.
            AddStaticAbility(card =>
                new HostedCreditsCanPayForExpenditureState_Ability(pData => pData.SpendingType == SpendingType.Use && pData.AbilityToPayFor.Tags.Contains(AbilityTag.Basic_ShakeTag)));
        }
    }
}
