/*
 * Two static abilities add 1 to base link and 1 to the Runner's maximum hand size.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.CreationAndControl
{
	public class BorrowedSatellite : CardRules
	{
		public override void OnInstantiate()
		{
			AddStaticAbility(card => new BaseLinkModifierStateEffect(1));
			AddStaticAbility(card => new MaxHandSizeModifierStateEffect(1, PlayerSide.Runner));
		}
	}
}
