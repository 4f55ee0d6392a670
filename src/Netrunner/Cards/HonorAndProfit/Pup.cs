using Netrunner.Engine;

namespace Netrunner.Cards.HonorAndProfit
{
    public class Pup : CardRules
    {
        public override void OnInstantiate()
        {
            // [Subroutine] Do 1 net damage unless the Runner pays 1[Credits]. <br/>[Subroutine] Do 1 net damage unless the Runner pays 1[Credits].
            void Yip()
            {
                CardDefinitionUtilities.Instruction_Damage(
                    CardDefinitionUtilities.Instruction_NestedCreditCost(AddSubroutineAbility("Do 1 net damaged unless the Runner pays 1{credit}."),
                                                                         PlayerSide.Runner, 1)
                                           .IfNotPaid(),
                    1, DamageType.Net, true);
            }
            Yip();
            Yip();
        }
    }
}
