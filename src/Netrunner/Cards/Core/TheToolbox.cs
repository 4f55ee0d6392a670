/*
 * Adds 2 memory and 2 base link. It holds up to 2 recurring credits, which may pay only for a Use
 * spend on a card whose final subtypes include Icebreaker.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class TheToolbox : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(2));
            AddStaticAbility(card => new BaseLinkModifierStateEffect(2));
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData => pData.SpendingType == SpendingType.Use && pData.CardToPayFor.GetFinalSubtypes().Contains(Subtype.Icebreaker)));
        }

        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 2;
        }
    }
}
