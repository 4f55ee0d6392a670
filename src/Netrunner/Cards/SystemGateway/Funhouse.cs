using System.Collections.Generic;
using Netrunner.Engine;
using Newtonsoft.Json;
using UnityEngine;
using static Costs;

namespace Netrunner.Cards.SystemGateway
{
	/// <summary>
	/// The encounter cost can always be paid, so the Runner picks between 1 tag and the run ending.
	/// </summary>
	public class Funhouse : CardRules
	{
		/// <summary>
		/// The subroutine's tag is given only when the 4 credits go unpaid.
		/// </summary>
		public override void OnInstantiate()
		{
			// When the Runner encounters this ice, end the run unless the Runner takes 1 tag
			CardDefinitionUtilities.Instruction_EndTheRun(
				CardDefinitionUtilities.Instruction_NestedEffectCost(
				AddTriggeredAbility(EventTrigger.OnEncounter)
				.Description("When the Runner encounters this ice, end the run unless the Runner takes 1 tag."
				),
				PlayerSide.Runner,
				new EffectCost()
				{
					CanBePaidFunc = (effectCostData) => true,
					EffectsFunc = (effectCostData, cards) => new List<RulesEffect>()
					{
						new TagsEffect(1)
					}
				}
				).IfNotPaid()
			);


			// Subroutine: Runner can pay 4[credits] to prevent 1 tag
			CardDefinitionUtilities.Instruction_NestedCreditCost(
				AddSubroutineAbility("Give the Runner 1 tag unless they pay 4{credit}."),
				PlayerSide.Runner,
				4
				)
				.IfNotPaid()
				.Instruction()
				.Effects((data) => new TagsEffect(1));
		}
	}
}
