/*
 * Gathers power counters from hardware use during runs, then spends them on a paid ability that
 * recycles self-trashing cards from the Heap into the Stack. Both abilities work through the
 * shared count of power counters on this card.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
	public class TheBack : CardRules
	{
		public override void OnInstantiate()
		{
			// Adds one power counter when hardware is used during a run, but only if the turn
			// history holds no hardware use during any run.
			AddTriggeredAbility(EventTrigger.OnAbilityUsed)
				.TriggerCondition(RunnerHasNotUsedHardwareDuringRunThisTurn)
				.TriggerCondition(data => data.TriggerParameters.SubjectCard?.Info?.Type == CardType.Hardware && data.GameState.RunState != RunState.None)
				.Instruction_PlaceCountersOnThis(CounterType.Power, 1);

			// Costs a click and removes this card from the game. The target limit is twice its
			// power counters, so 3 counters allow 0 to 6 Heap cards. Eligible cards have a printed
			// paid ability whose cost trashes the card itself.
			AddPaidAbility(new Costs()
			{
				Clicks = 1,
				EffectCosts = new List<Costs.EffectCost>()
				{
					new Costs.EffectCost()
					{
						EffectsFunc = (data, cards) => new List<RulesEffect>()
						{
							MoveCardsEffect.CreateRemoveFromGame(data.SourceCard)
						}
					}
				}
			}).Instruction().Targets(data => new TargetDefinition()
			                                 {
				                                 ChoosingPlayer = PlayerSide.Runner,
				                                 Min = 0,
				                                 Max = 2 * data.SourceCard.PowerCounters,
				                                 ValidTargets = data.GameState.Heap.FindAll(ci => ci.CardRules.GetPrintedPaidAbilities().Any(pa => pa.ActivationCost.TrashThis))
			                                 })
			                                 .Effects(data => new ShuffleCardsIntoZoneEffect(data.GetTargetList(), CardInstanceZoneType.Stack));
		}

		bool RunnerHasNotUsedHardwareDuringRunThisTurn(AbilityInvocationData data)
		{
			// A null ActiveRunWhenUsed marks a hardware use outside a run, and such uses are not
			// counted.
			return !data.GameState.TurnHistory.Any<AbilityUsedRecord>(r => r.Card?.Info?.Type == CardType.Hardware && r.ActiveRunWhenUsed != null);
		}
	}
}
