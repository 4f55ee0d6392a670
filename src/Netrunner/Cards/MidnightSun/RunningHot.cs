/*
 * An event whose play carries an extra cost of 1 core damage and which gives the Runner 3 clicks.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class RunningHot : CardRules
	{
		public override void OnInstantiate()
		{
			// The cost is paid by resolving the damage effect it lists.
			Costs additionalCosts = new Costs { EffectCosts = new List<Costs.EffectCost> { new Costs.EffectCost { EffectsFunc = (effectCostData, list) => new List<RulesEffect> { new DamageEffect(1, DamageType.Core) } } } };
			AddAdditionalCost("", SpendingType.Play, additionalCosts);
			AddPlayAbility().Instruction().Effects(data => new GainClicksEffect(PlayerSide.Runner, 3));
		}
	}
}
