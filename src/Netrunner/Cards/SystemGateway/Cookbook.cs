/*
 * Whenever another card is installed and that card is a virus, the player may optionally place one
 * virus counter on the newly installed card, not on this one.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6138
    public class Cookbook : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherInstalled)
            .AbilityCondition(data => data.TriggerParameters.SubjectCard.IsVirus)
            .Instruction().Optional().Effects(
                data => new MoveCounterEffect(1, CounterType.Virus, null, data.TriggerParameters.SubjectCard)
            );
        }
    }
}
