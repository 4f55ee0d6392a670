/*
 * OnInstantiate registers no abilities, so this class gives the card none.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.CreationAndControl
{
	public class TyrsHand : CardRules
	{
		public override void OnInstantiate()
		{
		}
    }
}
