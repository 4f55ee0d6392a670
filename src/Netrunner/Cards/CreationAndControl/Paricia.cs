/*
 * Holds two recurring credits that can be spent only when the spending type is TrashCorp and the
 * card being paid for is an asset.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.CreationAndControl
{
	public class Paricia : CardRules
	{
		public override int MaxRecurringCredits(CardInstance cardInstance)
		{
			return 2;
		}
		public override void OnInstantiate()
		{
			AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData => pData.SpendingType == SpendingType.TrashCorp && pData.CardToPayFor.Info.Type == CardType.Asset));
		}
	}
}
