/*
 * Playing this event needs one installed resource trashed as an additional cost. It then gives the
 * Runner 4 credits and 2 cards.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
    public class SellOut : CardRules
    {
        public override void OnInstantiate()
        {
            AddAdditionalCost(
				"As an additional cost to play this event, trash an installed resource.",
				SpendingType.Play, 
				Costs.EffectCost.Trash(1, 
					(ecc) => 
					{
						// The candidates are rig cards of type Resource; with none installed, the
						// list is empty.
						return ecc.GameState.Rig.FindAll((c) => 
							{
								return c.Info.Type == CardType.Resource;
							});
					},
					"Trash an installed resource").AsCosts());
            AddPlayAbility().Instruction()
                .Effects((data) => 
                    new RulesEffect[] 
                    { 
                        new GainCreditsEffect(PlayerSide.Runner, 4), 
                        new DrawCardsEffect(PlayerSide.Runner, 2),
                    });
        }
    }
}
