/*
 * Play ability that gives the Runner 5 credits, then takes 1 click only if any remain. With zero
 * clicks left, the second instruction's condition skips the click loss.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    public class CreativeCommission : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility()
                .Instruction()
                .Effects( data => new GainCreditsEffect( PlayerSide.Runner, 5 ) )
                .Instruction()
                .InstructionCondition( data => data.GameState.GetRemainingClicks( PlayerSide.Runner ) > 0 )
                .Effects( data => new LoseClicksEffect( PlayerSide.Runner, 1 ) );
        }
    }
}
