using System.Collections.Generic;
using Netrunner.Actions;
using Netrunner.Engine;
using Netrunner.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using Netrunner.Cards.CardScripts;
using Netrunner.Costs;
using Netrunner.Stateful;
using Netrunner.Stateful.Abilities;
using Netrunner.Stateful.Triggers;

namespace Netrunner.Cards.SystemGateway
{
	public class Funhouse : CardRules
	{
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
