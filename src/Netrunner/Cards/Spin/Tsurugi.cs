/*
 * Ice whose first subroutine ends the run unless the Corporation pays 1 credit, followed by three
 * subroutines that each deal 1 net damage.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Tsurugi : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_EndTheRun(AddSubroutineAbility("End the run unless the Corp pays 1{credit}.").Instruction()
                .NestedCost(data => new NestedCost { CostOptions = new Costs[] { Costs.FromCredits(1) }, Side = PlayerSide.Corporation }).IfNotPaid());
            Subroutine_Damage(1, DamageType.Net, true);
            Subroutine_Damage(1, DamageType.Net, true);
            Subroutine_Damage(1, DamageType.Net, true);
        }
    }
}
