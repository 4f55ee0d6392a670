/*
 * Adds 2 memory. Whenever another installed card is a virus, one virus counter is placed on that
 * newly installed card.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Grimoire : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(data => new MemoryModifierState(2));
            AddTriggeredAbility(EventTrigger.OnOtherInstalled).TriggerCondition(data => data.TriggerParameters.SubjectCard.IsVirus).Instruction().Effects(data => new MoveCounterEffect(1, CounterType.Virus, null, data.TriggerParameters.SubjectCard));
        }
    }
}
