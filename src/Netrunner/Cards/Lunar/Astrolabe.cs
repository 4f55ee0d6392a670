/*
 * Gives a static +1 memory modifier, and draws the Runner one card each time a server is created.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Lunar
{
    public class Astrolabe : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(1));
            AddTriggeredAbility(EventTrigger.OnServerCreated)
                .Instruction()
                .Effects(data => new DrawCardsEffect(PlayerSide.Runner, 1));
        }
    }
}
