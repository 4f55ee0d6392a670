/*
 * Reveals itself while being accessed. On access, the Runner loses 1 credit and takes 1 net damage
 * if tagged.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.VantagePoint
{
    public class Esca : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_RevealWhileAccessed();

            AddTriggeredAbility(EventTrigger.OnAccessed).Instruction()
                .Effects((data) => { return new LoseCreditsEffect(PlayerSide.Runner, 1); })
                .Instruction_Damage(1, DamageType.Net, true)
                .InstructionCondition((data) => data.GameState.IsRunnerTagged());
        }
    }
}
