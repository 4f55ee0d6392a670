/*
 * Revealed while accessed. When accessed while not in Archives, it deals 2 net damage, and the
 * Runner must pay an extra 2 credits to steal it.
 */
using Newtonsoft.Json;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
	public class FetalAI : CardRules
	{
		public override void OnInstantiate()
		{
			StaticAbility_RevealWhileAccessed();
			AddTriggeredAbility(EventTrigger.OnAccessed).Instruction().Effects(data => new DamageEffect(2, DamageType.Net)).TriggerCondition(data => data.SourceCard.Zone != CardInstanceZoneType.Archives);
			AddAdditionalCost("As an additional cost to steal Fetal AI, the Runner must pay 2 credits.", SpendingType.Steal, Costs.FromCredits(2));
		}
	}
}
