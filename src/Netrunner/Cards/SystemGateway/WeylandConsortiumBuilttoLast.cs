/*
 * Each time advancement is placed, the Corporation gains 2 credits if the subject card's
 * AdvancementTokens equals exactly 1.
 */
using Netrunner.Engine;
using Netrunner.Protocol;


namespace Netrunner.Cards.SystemGateway
{
    // ID 6153
    public class WeylandConsortiumBuilttoLast : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnAdvancementPlaced)
            .TriggerCondition(data => data.TriggerParameters.SubjectCard.AdvancementTokens == 1)
            .Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2));
        }
    }
}
