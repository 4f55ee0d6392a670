/*
 * Grants a cost-free ability tagged as icebreaking that breaks one barrier subroutine under the
 * icebreaking conditions and can be used at most once per turn.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
 
namespace Netrunner.Cards.HonorAndProfit
{
    public class QuetzalFreeSpirit : CardRules
    {
        public override void OnInstantiate()
        {
            AddPaidAbility(Costs.NONE)
                .Description("Break 1 barrier subroutine. Use this ability only once per turn.")
                .Tag(AbilityTag.Icebreaking)
                .IcebreakingConditions(Subtype.Barrier)
                .IcebreakingInstruction(1)
                .OncePerTurn();
        }
    }
}
