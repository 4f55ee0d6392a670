/*
 * Rule sets for Runner icebreakers. Most are built from the shared icebreaking and pump helpers,
 * plus card-specific install, trigger, static or paid abilities. Several store power counters that
 * serve as strength or as a payment. Matryoshka builds its break ability by hand. It pays X
 * credits plus an effect cost that flips one hosted face-up copy face down, and X sets the size of
 * the subroutine choice. Its start-of-turn trigger flips all hosted copies face up again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.MidnightSun {
	public class Abaasy : CardRules {
		public override void OnInstantiate() {
			// On the first time this card fully breaks a piece of ice this turn, trashing one grip
			// card pays for a single draw.
			CardDefinitionUtilities.Instruction_NestedEffectCost(
				CardDefinitionUtilities.TriggerCondition_FirstTimeCardFullyBrokeIceThisTurn(
					AddTriggeredAbility(EventTrigger.OnSubroutineBroken)),
				Costs.EffectCost.Trash(1, gs => gs.GetGripForRevealOrTrash(), "Trash 1 card from your grip")).IfPaid().Instruction()
				.Effects(d => new DrawCardsEffect(PlayerSide.Runner, 1));
			StandardIcebreakingAbility(1, 1, Subtype.CodeGate);
			StandardPumpAbility(2, 2, RulesScope.Encounter);
		}
	}

	public class Begemot : CardRules {
		public override void OnInstantiate() {
			CardDefinitionUtilities.Instruction_Damage(AddTriggeredAbility(EventTrigger.OnInstall), 1, DamageType.Core, true);
			// Strength rises with the game's core damage count, which includes the damage dealt on
			// install.
			StaticAbility_ModifyOwnStrength(pData => pData.GameState.CoreDamage);
			StandardIcebreakingAbility(1, 0, Subtype.Barrier);
		}
	}

	public class CatsCradle : CardRules {
		public override void OnInstantiate() {
			// Cards with the code gate subtype cost 1 more; all others are unchanged.
			AddStaticAbility(card => new ModifyCardCostState(pData => pData.CardToModify.GetFinalSubtypes().Contains(Subtype.CodeGate) ? 1 : 0));
			StandardIcebreakingAbility(1, 1, Subtype.CodeGate);
			StandardPumpAbility(1, 1, RulesScope.Encounter);
		}
	}

	public class Hyperbaric : CardRules {
		public override void OnInstantiate() {
			CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnInstall), CounterType.Power, 1);
			// Strength grows with the power counters on this card: one from install, plus one for
			// each 2-credit payment below.
			StaticAbility_ModifyOwnStrength(pData => pData.CardSource.PowerCounters);
			StandardIcebreakingAbility(1, 1, Subtype.CodeGate);
			CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddPaidAbility(Costs.FromCredits(2)), CounterType.Power, 1);
		}
	}

	public class Matryoshka : CardRules {
		public override void OnInstantiate() {
			// Turns every hosted card face up, which restores copies flipped down by the break
			// cost.
			AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).AutoTrigger(AutoTriggerStep.Noninteractive).Instruction()
				.Effects(data => new TurnFaceUpEffect(data.SourceCard.HostChildren));
			// Only grip cards whose title matches this card can be hosted, and they arrive face
			// up.
			CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddPaidAbility(Costs.ONE_CLICK).Instruction(),
				data => data.GameState.GetGripForRevealOrTrash().Where(c => c.Info.Title == "Matryoshka"))
				.Effects(data => new HostCardEffect(data.GetTarget(), data.SourceCard, false, CardState.FaceUp));

			// The cost can be paid only while a hosted copy is face up, and paying flips the first
			// face-up one face down. Each use of the break ability therefore spends one copy until
			// the next Runner turn.
			var effectCost = new Costs.EffectCost()
			{
				CanBePaidFunc = effectCostData => effectCostData.SourceCard.HostChildren.Any(c => c.CardState == CardState.FaceUp),
				EffectsFunc = (effectCostData, cards) => new List<RulesEffect> { new TurnFaceDownEffect(effectCostData.SourceCard.HostChildren.First(c => c.CardState == CardState.FaceUp)) }
			};
			var icebreakingInstruction = AddPaidAbility(new Costs { XCredits = ctx => true, EffectCosts = new List<Costs.EffectCost> { effectCost } }).Description("Break X subroutines.").Tag(AbilityTag.Icebreaking);
			CardDefinitionUtilities.Interface(CardDefinitionUtilities.IcebreakingConditions(icebreakingInstruction)).Instruction()
				.Choice("Subroutine", data => CardDefinitionUtilities.GenerateUnbrokenSubroutineChoice(data.X).Invoke(data))
				.Effects(data => data.GetTypedDecision<SelectSubroutinesResponse>("Subroutine").ChosenIndices.Select(index => new BreakSubroutineEffect(index)).ToArray());

			StandardPumpAbility(1, 1, RulesScope.Encounter);
		}
	}

	public class Nanuq : CardRules {
		public override void OnInstantiate() {
			// When this card is uninstalled, the uninstalled subject card is removed from the
			// game.
			AddTriggeredAbility(EventTrigger.OnCardUninstalled).TriggerCondition(data => data.TriggerParameters.OriginalCard == data.SourceCard).Instruction()
				.Effects(data => MoveCardsEffect.CreateRemoveFromGame(data.TriggerParameters.SubjectCard));
			// Any other card being scored, or stolen below, removes this card from the game.
			AddTriggeredAbility(EventTrigger.OnOtherScored).Instruction()
				.Effects(data => MoveCardsEffect.CreateRemoveFromGame(data.SourceCard));
			AddTriggeredAbility(EventTrigger.OnOtherStolen).Instruction()
				.Effects(data => MoveCardsEffect.CreateRemoveFromGame(data.SourceCard));
			StandardIcebreakingAbility(2, 2);
			StandardPumpAbility(1, 1, RulesScope.Encounter);
		}
	}

	public class Orca : CardRules {
		public override void OnInstantiate() {
			CardDefinitionUtilities.Instruction_ChargeUp(CardDefinitionUtilities.TriggerCondition_FirstTimeCardFullyBrokeIceThisTurn(
				AddTriggeredAbility(EventTrigger.OnSubroutineBroken)));
			StandardIcebreakingAbility(2, 0, Subtype.Sentry);
			StandardPumpAbility(2, 3, RulesScope.Encounter);
		}
	}

	public class Propeller : CardRules {
		public override void OnInstantiate() {
			// Four power counters are placed on install, and the pump below spends one per use.
			CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnInstall), CounterType.Power, 4);
			StandardIcebreakingAbility(1, 1, Subtype.Barrier);
			StandardPumpAbility(Costs.ONE_POWER_COUNTER, 2, RulesScope.Encounter);
		}
	}

	public class Revolver : CardRules {
		public override void OnInstantiate() {
			// Six counters feed one break ability; a second copy of that ability is paid by
			// trashing this card instead.
			CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnInstall), CounterType.Power, 6);
			StandardIcebreakingAbility(Costs.ONE_POWER_COUNTER, 1, Subtype.Sentry);
			StandardIcebreakingAbility(Costs.TRASH, 1, Subtype.Sentry);
			StandardPumpAbility(2, 3, RulesScope.Encounter);
		}
	}

	public class Tremolo : CardRules {
		public override void OnInstantiate() {
			var icebreakingAbility = StandardIcebreakingAbility(3, 2, Subtype.Barrier);
			// Only this card's own break ability is made cheaper, by the number of Cybernetic
			// cards in the rig; two of them give -2.
			AddStaticAbility(card => new ModifyAbilityCostState(pd => pd.AbilityToModify == icebreakingAbility
				? -pd.GameState.Rig.Count(c => c.GetFinalSubtypes().Contains(Subtype.Cybernetic)) : 0));
			StandardPumpAbility(2, 2, RulesScope.Encounter);
		}
	}
}
