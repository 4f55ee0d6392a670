/*
 * Gives the card at most 1 recurring credit, and a static state that decides which expenditures
 * those hosted credits may pay for. The predicate accepts only two cases, using an icebreaker or
 * installing a virus card, and refuses everything else.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Cyberfeeder : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 1;
        }

        public override void OnInstantiate()
        {
            AddStaticAbility(card =>
                                 new HostedCreditsCanPayForExpenditureState_Card(
                                     pData =>
                                     {
                                         // The use case is matched by the Icebreaker subtype.
                                         if (pData.SpendingType == SpendingType.Use &&
                                             pData.CardToPayFor.GetFinalSubtypes().Contains(Subtype.Icebreaker))
                                         {
                                             return true;
                                         }

                                         // The install case checks the IsVirus flag, not a subtype
                                         // list.
                                         if (pData.SpendingType == SpendingType.Install &&
                                             pData.CardToPayFor.IsVirus)
                                         {
                                             return true;
                                         }

                                         // Any other pairing falls through to here, such as
                                         // install spending on a non-virus card or use spending on
                                         // a non-icebreaker.
                                         return false;
                                     }));
        }
    }
}
