/*
 * Paid ability costing one click plus forfeiting one agenda from the Runner's score pile, in
 * return for 9 credits for the Runner.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class DataDealer : CardRules
    {
        public override void OnInstantiate()
        {
            var pa = AddPaidAbility(new Costs
            {
                Clicks = 1, EffectCosts = new List<Costs.EffectCost>
                {
                    new Costs.EffectCost
                    {
                        // Min and Max of 1 make the selection exactly one card, so cards[0] is
                        // always the chosen agenda. CanBePaidFunc makes the cost unpayable while
                        // the score pile is empty.
                        Min = 1, Max = 1, CanBePaidFunc = (data => data.GameState.RunnerScorePile.Any()),
                        SelectionFunc = (data => data.GameState.RunnerScorePile),
                        EffectsFunc = (data, cards) => new List<RulesEffect>
                        {
                            MoveCardsEffect.CreateForfeitAgenda(cards[0])
                        }
                    }
                }
            }).Description("Gain 9{credit}.").Instruction();
            pa.Effects(data => new GainCreditsEffect(PlayerSide.Runner, 9));
        }
    }
}
