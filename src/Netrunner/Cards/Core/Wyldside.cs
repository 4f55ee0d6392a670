/*
 * At the start of each Runner turn, triggers on its own at the information step. The Runner loses
 * 1 click and then draws 2 cards, in the order the array lists the effects.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Wyldside : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).AutoTrigger(AutoTriggerStep.Information)
                .Instruction()
                .Effects(data => new RulesEffect[]
                {
                    new LoseClicksEffect(PlayerSide.Runner, 1),
                    new DrawCardsEffect(PlayerSide.Runner, 2)
                });
        }
    }
}
