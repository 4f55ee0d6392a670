/*
 * Adds a memory modifier of 1 while active and gives the Runner 1 credit on each OnSuccessfulRun
 * event.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Desperado : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(data => new MemoryModifierState(1));
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Runner, 1));
        }
    }
}
