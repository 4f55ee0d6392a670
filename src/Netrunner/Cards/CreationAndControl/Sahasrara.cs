/*
 * Holds two recurring credits that can pay only install costs, and only for cards that IsProgram
 * reports as programs.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.CreationAndControl
{
	public class Sahasrara : CardRules
	{
		public override int MaxRecurringCredits(CardInstance cardInstance)
		{
			return 2;
		}
		public override void OnInstantiate()
		{
			AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData => pData.SpendingType == SpendingType.Install && pData.CardToPayFor.IsProgram));
		}
	}
}
