/*
 * While installed, each advance of this card gives the Corp 2 credits, or 3 once AdvancementTokens
 * reads 5 or more. For example, 4 tokens give 2 credits.
 */
using Newtonsoft.Json;
using Netrunner.Engine;

namespace Netrunner.Cards.SanSan
{
    public class OaktownRenovation : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.TriggerCondition_ThisCard(
                AddTriggeredAbility(EventTrigger.OnAdvancingCard)
                .ActiveInZone(CardInstanceZoneType.CorpInstalled)
                )
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, data.SourceCard.AdvancementTokens >= 5 ? 3 : 2));
        }
    }
}
