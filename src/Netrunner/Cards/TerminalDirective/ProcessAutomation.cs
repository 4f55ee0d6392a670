using Netrunner.Engine;

namespace Netrunner.Cards.TerminalDirective
{
    public class ProcessAutomation : CardRules
    {
        public override void OnInstantiate()
        {
            Ability PA2VDraw = AddPlayAbility()
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 2));

            PA2VDraw = PA2VDraw.Instruction()
                .Effects(data => new DrawCardsEffect(PlayerSide.Runner, 1));
        }
    }
}
