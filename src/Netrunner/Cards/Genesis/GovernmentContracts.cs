/*
 * A two-click paid ability that gives the Corporation 4 credits.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
	public class GovernmentContracts : CardRules
	{
		public override void OnInstantiate()
		{
			AddPaidAbility(new Costs { Clicks = 2 }).Description("Gain 4{credit}.").Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 4));
		}
	}
}
