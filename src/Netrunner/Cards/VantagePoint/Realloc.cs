/*
 * An operation with a doubled additional cost in which the Corporation picks 2 rezzed ice, or as
 * many as exist, gaining each one's printed cost in credits and then derezzing it.
 */
using Netrunner.Engine;
using System;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class Realloc : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // Min shrinks to the number of rezzed ice when fewer than 2 exist, e.g. 1 rezzed ice
            // gives Min 1 and Max 2, and none gives Min 0.
            AddPlayAbility()
                .Instruction()
                .Targets(data => new TargetDefinition()
                {
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = Math.Min(2, data.GameState.GetRezzedIce().ToList().Count),
                    Max = 2,
                    ValidTargets = data.GameState.GetRezzedIce().ToList()
                })
                .Effects(data => data.GetTargetList().SelectMany(c => new RulesEffect[] 
                {
                    new GainCreditsEffect(PlayerSide.Corporation, c.Info.Cost),
                    new DerezEffect(c)
                }).ToArray());
        }
    }
}
