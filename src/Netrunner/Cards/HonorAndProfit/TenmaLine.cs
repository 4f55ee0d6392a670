/*
 * Gives the Corporation a one-click ability to swap the locations of two installed ice. It is
 * offered only while at least two ice exist.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
 
namespace Netrunner.Cards.HonorAndProfit
{
    public class TenmaLine : CardRules
    {
        /// <summary>
        /// The Corporation must pick exactly two targets from every server's ice. Min and Max of 2
        /// guarantee that GetTargetList()[0] and [1] both exist for SwapCardLocationsEffect.
        /// </summary>
        public override void OnInstantiate()
        {
            // "Swap two pieces of installed ice."
            AddPaidAbility(Costs.ONE_CLICK)
                .Description("Swap 2 pieces of installed ice.")
                .AbilityCondition(data => data.GameState.GetAllIce().Count() >= 2)
                .Instruction()
                .Targets(data => new TargetDefinition()
                {
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 2,
                    Max = 2,
                    ValidTargets = data.GameState.Servers.SelectMany(s => s.Ice).ToList()
                })
                .Effects(data => new SwapCardLocationsEffect(data.GetTargetList()[0], data.GetTargetList()[1]));
        }
    }
}
