/*
 * Defines a paid ability that gives the Corporation 4 credits.
 */
using Netrunner.Engine;
using UnityEngine;

namespace Netrunner.Cards.Core
{
    public class SecuritySubcontract : CardRules
    {
        public override void OnInstantiate()
        {
            // The cost combines one click with an effect cost: trashing one card chosen from the
            // rezzed ice, with that prompt text. AsList wraps the single effect cost into the list
            // that EffectCosts takes.
            AddPaidAbility(new Costs()
                            {
                                Clicks = 1,
                                EffectCosts = Costs.EffectCost
                                                   .Trash(1, gs => gs.GetRezzedIce(), "Trash a rezzed piece of ice")
                                                   .AsList()
            })
            .Description("Gain 4{credit}.")
            .Instruction()
            .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 4));
        }
    }
}
