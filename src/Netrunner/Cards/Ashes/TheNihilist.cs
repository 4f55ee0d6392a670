/*
 * Card rules that place 2 virus counters when a virus program is installed and the turn history
 * holds no virus program install record, and at Runner turn start optionally spend 2 virus
 * counters from the rig; the Corp may then trash the top card of R&D, and if it does not, the
 * Runner draws 2 cards.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
	public class TheNihilist : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnOtherInstalled)
				.TriggerCondition(data => data.TriggerParameters.SubjectCard.IsProgram && data.TriggerParameters.SubjectCard.IsVirus
				                         && data.GameState.TurnHistory.None<InstallRecord>(ir => ir.InstalledCard.IsProgram && ir.InstalledCard.IsVirus))
				.Instruction()
				.Effects(data => new PlaceVirusCounterEffect(2));

			// SelectionFunc lists each rig card with a counter once, and again if it has two or
			// more, so the two picks may take both counters from one card; cards holding 2 and 1
			// counters give three entries. CanBePaidFunc needs at least 2 counters across the
			// whole rig.
			var effectCost = new Costs.EffectCost()
			                 {
				                 CanBePaidFunc = effectCostData => effectCostData.GameState.Rig.Sum(ci => ci.VirusCounters) >= 2, 
				                 Min = 2,
				                 Max = 2,
				                 SelectionFunc = effectCostData => effectCostData.GameState.Rig.Where(ci => ci.VirusCounters > 0)
				                                                                 .Concat(effectCostData.GameState.Rig.Where(ci => ci.VirusCounters > 1)).ToList(),
				                 EffectsFunc = (effectCostData, cards) => new List<RulesEffect>()
				                                                          {
					                                                          new MoveCounterEffect(1, CounterType.Virus, cards[0], null),
					                                                          new MoveCounterEffect(1, CounterType.Virus, cards[1], null)
				                                                          }
			                 };
			
			// This cost is payable only while the R&D deck is non-empty; the selection argument is
			// ignored and RnDTop(1) is read when the effects are built.
			var effectCost2 = new Costs.EffectCost() 
			                  {
				                  CanBePaidFunc = effectCostData => effectCostData.GameState.RnD.Deck.Count > 0, 
				                  EffectsFunc = (effectCostData, _) => new List<RulesEffect>()
				                                                       {
					                                                       new TrashEffect(effectCostData.GameState.RnDTop(1))
				                                                       }
			                  };
			
			AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).Optional()
				.Instruction_NestedEffectCost(effectCost).IfPaid()
				.Instruction_NestedCost(PlayerSide.Corporation, _ => new Costs()
				                                                             {
					                                                             EffectCosts = new List<Costs.EffectCost>()
					                                                                           {
						                                                                           effectCost2
					                                                                           }
				                                                             }).IfNotPaid()
				.Instruction_DrawCards(PlayerSide.Runner, 2);
		}
	}
}
