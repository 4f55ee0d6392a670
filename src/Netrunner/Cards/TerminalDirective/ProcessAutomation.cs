/*
 * Runner card whose play ability gains 2 credits and then draws 1 card, as two instructions in
 * that order.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.TerminalDirective
{
    public class ProcessAutomation : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility()
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 2))
                .Instruction()
                .Effects(data => new DrawCardsEffect(PlayerSide.Runner, 1));
        }
    }
}
