/*
 * Adds a steal cost in which the Runner selects exactly two rig cards, which are then shuffled
 * into the stack.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Kitara
{
	public class DegreeMill : CardRules
	{
		/// <summary>
		/// CanBePaidFunc reports the cost unpayable while the rig holds fewer than two cards.
		/// </summary>
		public override void OnInstantiate()
		{
			//The Runner must shuffle 2 installed cards into their stack
			AddAdditionalCost("As an additional cost to steal Degree Mill, the Runner must shuffle 2 installed Runner cards into the stack.", SpendingType.Steal, new Costs() {
				EffectCosts = new List<Costs.EffectCost>() { new Costs.EffectCost() { CanBePaidFunc = data => data.GameState.Rig.Count >= 2, Min = 2, Max = 2, SelectionFunc = data => data.GameState.Rig, EffectsFunc = (data, cards) => new List<RulesEffect>() { new ShuffleCardsIntoZoneEffect(cards, CardInstanceZoneType.Stack) } } }
			});
		}
	}
}
