/*
 * Whenever another card that is ice is rezzed, places 1 credit on this card. Those hosted credits
 * can pay only for installing cards whose type is Program.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.CreationAndControl
{
	public class IceAnalyzer : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnOtherRezzed).TriggerCondition(data => data.TriggerParameters.SubjectCard.IsIce).Instruction().Effects(data => new PlaceCreditsOnCardEffect(1, data.SourceCard));
			AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData => pData.SpendingType == SpendingType.Install && pData.CardToPayFor.Info.Type == CardType.Program));
		}
	}
}
