/*
 * Requires an ICE host. Whenever another card that is its host is rezzed or derezzed, the Runner
 * gains 3 credits; the subject is compared to the host, so other ice is ignored.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class Saci : CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            return target.Info.Type == CardType.ICE;
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;
            AddTriggeredAbility(EventTrigger.OnOtherRezzed, EventTrigger.OnOtherDerezzed).TriggerCondition(data => data.SourceCard.HostParent == data.TriggerParameters.SubjectCard).Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Runner, 3));
        }
    }
}
