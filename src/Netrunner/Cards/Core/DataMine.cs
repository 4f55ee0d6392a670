/*
 * One subroutine deals 1 net damage, then trashes its own source card in a second instruction.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class DataMine : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("Do 1 net damage. Trash Data Mine.").Instruction_Damage(
                1, DamageType.Net, true).Instruction().Effects(data => new TrashEffect(data.SourceCard));
        }
    }
}
