/*
 * Gives the card one recurring hosted credit that can pay only for trace spending, and gives the
 * Runner 1 credit whenever another card is rezzed.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class CompromisedEmployee : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 1;
        }

        public override void OnInstantiate()
        {
            // Fires only when the rezzed card's type is ICE; rezzing any other type gives nothing.
            AddTriggeredAbility(EventTrigger.OnOtherRezzed)
                .TriggerCondition(
                    data => data.TriggerParameters.SubjectCard.Info.Type ==
                            CardType.ICE
                )
                .Instruction()
                .Effects(
                    data => new GainCreditsEffect(PlayerSide.Runner, 1)
                );

            AddStaticAbility(
                card => new HostedCreditsCanPayForExpenditureState_TypeOnly(
                    pData => pData.SpendingType == SpendingType.Trace
                )
            );
        }
    }
}
