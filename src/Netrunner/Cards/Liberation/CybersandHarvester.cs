/*
 * Each time another card that is ice gets rezzed, this card gains 2 hosted credits. Those credits
 * can pay only for install spending. Trashing the card moves all of its hosted credits to the
 * Corporation.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class CybersandHarvester : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherRezzed).TriggerCondition((data) => data.TriggerParameters.SubjectCard.IsIce)
                .Instruction().Effects((data) => new PlaceCreditsOnCardEffect(2, data.SourceCard));
            AddStaticAbility((card) => new HostedCreditsCanPayForExpenditureState_TypeOnly((pData) => pData.SpendingType == SpendingType.Install));

            // The amount to take comes from SourceCard.Credits, which is read when the effect is
            // built.
            AddPaidAbility(Costs.TRASH).Description("Take all credits from this asset.")
                .Instruction().Effects((data) => new TakeCreditsFromCardEffect(PlayerSide.Corporation, data.SourceCard.Credits, data.SourceCard));
        }
    }
}
