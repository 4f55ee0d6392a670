/*
 * A one-click paid ability gives the Runner 1 credit and draws 1 card, with both effects resolving
 * from the same instruction.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.CreationAndControl
{
	public class ProfessionalContacts : CardRules
	{
		public override void OnInstantiate()
		{
			AddPaidAbility(Costs.ONE_CLICK).Description("Gain 1{credit} and draw 1 card.").Instruction().Effects(data => new RulesEffect[] { new GainCreditsEffect(PlayerSide.Runner, 1), new DrawCardsEffect(PlayerSide.Runner, 1) });
		}
	}
}
