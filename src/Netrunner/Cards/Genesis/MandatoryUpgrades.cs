/*
 * While active, a click modifier gives the Corporation one extra click.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
	public class MandatoryUpgrades : CardRules
	{
		public override void OnInstantiate()
		{
			AddStaticAbility(card => new ClickModifierStateEffect(1, PlayerSide.Corporation));
		}
	}
}
