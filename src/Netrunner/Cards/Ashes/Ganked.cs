/*
 * Reveals the card while accessed; on access it may be trashed to force an encounter with a rezzed
 * ice the Corp picks from this card's server.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Ashes
{
	public class Ganked : CardRules
	{
		public override void OnInstantiate()
		{
			StaticAbility_RevealWhileAccessed();
			
			AddTriggeredAbility(EventTrigger.OnAccessed).Optional()
				.Instruction_NestedCost(data => Costs.TRASH).IfPaid()
				.Instruction()
				.Targets_CorpPicksOneOf(data => data.SourceCard.Server.Ice.FindAll(ci => ci.CardState == CardState.Rezzed))
				.Effects(data => new ForceEncounterEffect(data.GetTarget()));
		}
	}
}
