/*
 * Holds one recurring credit that can be spent only when using a card whose final subtypes include
 * Icebreaker. The check reads the final subtypes of the card being paid for.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.CreationAndControl
{
	public class Cloak : CardRules
	{
		public override int MaxRecurringCredits(CardInstance cardInstance)
		{
			return 1;
		}
		public override void OnInstantiate()
		{
			AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData => pData.SpendingType == SpendingType.Use && pData.CardToPayFor.GetFinalSubtypes().Contains(Subtype.Icebreaker)));
		}
	}
}
