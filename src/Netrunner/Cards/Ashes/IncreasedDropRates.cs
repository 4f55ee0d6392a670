using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
	public class IncreasedDropRates : CardRules
	{
		public override void OnInstantiate()
		{
			StaticAbility_RevealWhileAccessed();
			
			//Whenever the Runner accesses this card
			//The Runner may take 1{tag}.
			//If they don't, lose 1 bad publicity.
			Ability payOrReceiveTag = CardDefinitionUtilities.Instruction_NestedEffectCost(AddTriggeredAbility(EventTrigger.OnAccessed), PlayerSide.Runner, new Costs.EffectCost()
			{
				EffectsFunc = (Costs.EffectCostContext effectCostData, List<CardInstance> cards) =>
				{
					return new List<RulesEffect>() 
					{ 
						new TagsEffect(1),
					};
				},
			}).IfNotPaid().Instruction();
			// Runs only when the Runner declines the tag cost, so taking the tag leaves bad
			// publicity unchanged.
			payOrReceiveTag.Effects(data => { return new LoseBadPublicityEffect(1); });
		}
	}
}
