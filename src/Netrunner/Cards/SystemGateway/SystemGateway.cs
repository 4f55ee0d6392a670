using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using Newtonsoft.Json;
using UnityEngine;
using static Costs;

namespace Netrunner.Cards.SystemGateway {
	public class MutualFavor : CardRules
	{
		public override void OnInstantiate()
		{
			// The flow searches for an icebreaker and reveals it if found. It then branches:
			// nothing found ends the ability, and a declined install moves the card to the grip.
			CardDefinitionUtilities.Instruction_SearchDeckForOneCard(
				AddPlayAbility(),
				(AbilityInvocationData data, CardInstance card) => 
				{
					return card.GetFinalSubtypes().Contains(Subtype.Icebreaker);
				}
			)
			.Instruction()
			.Effects((data) => data.SearchedCards.Any() ? new [] { new RevealEffect(PlayerSide.Runner, data.SearchedCards.Single() ) } : new RulesEffect[] {})
			.Goto(BranchOnChoiceAndRunHistory)
			.Instruction()
			.Label("may_install")
			.ResolutionTimeActions(GenerateMutualFavorRtas)
			.OnRta((data, aa) => data.Store("declined_install", aa.Type == PlayerActionType.PassPriority))
			.Goto((data) => data.Retrieve<bool>("declined_install") ? "put_into_hand" : "end")
			.Instruction()
			.Label("put_into_hand")
			.Effects((data) => new MoveCardsEffect(data.SearchedCards.Single(), CardInstanceZoneType.Grip));

			// Single() is safe here only because this step is reached only after
			// BranchOnChoiceAndRunHistory has seen a searched card.
			AvailableAction[] GenerateMutualFavorRtas(AbilityInvocationData data)
			{
				return new AvailableAction[]
				{
					new AvailableAction()
					{
						Type = PlayerActionType.InstallRunner,
						Card1 = data.SearchedCards.Single()
					},
					new AvailableAction()
					{
						Type = PlayerActionType.PassPriority
					}
				};
			}
		}

		private static string BranchOnChoiceAndRunHistory(AbilityInvocationData data)
		{
			// When no card is found, both the install step and the move to the grip are skipped.
			if (!data.SearchedCards.Any())
			{
				return "end";
			}

			// Any successful run earlier in this turn allows the install, not just the latest one.
			if (data.GameState.TurnHistory.SuccessfulRun())
			{
				return "may_install";
			}

			return "put_into_hand";
		}
	}

	public class Overclock : CardRules
	{
		public override void OnInstantiate()
		{
			// "Play: Place 5 [Credits] on Overclock, then run any server. The hosted credits can be used to pay."
			CardDefinitionUtilities.Instruction_RunAnyServer(
				AddPlayAbility()
				.Instruction()
				.Effects((data) => new PlaceCreditsOnCardEffect(5, data.SourceCard))
			);

			// The predicate returns true for every expenditure that this state is asked about.
			AddStaticAbility((CardInstance card) => new HostedCreditsCanPayForExpenditureState_TypeOnly((pData) => true));
		}
	}

	public class TreadLightly : CardRules
	{
		public override void OnInstantiate()
		{
			// "Play: Run any server."
			CardDefinitionUtilities.Instruction_RunAnyServer(
				AddPlayAbility()
			);

			// "During that run, each piece of ice costs 3 [credits] more to rez."
			AddStaticAbility((CardInstance card) => new ModifyCardCostState((pData) => {
				// The surcharge applies only to ice, and only while the innermost run was started
				// by this card. For example, ice that costs 2 to rez costs 5.
				if (pData.CardToModify.Info.Type != CardType.ICE)
				{
					return 0;
				}

				var topRun = pData.TimingEngine.GetTopRunStructureOrNull();
				// With no run in progress, the null-conditional chain gives null instead of
				// throwing.
				var topServer = topRun?.AbilitySource?.Data.SourceCard;
				if (topServer != pData.CardSource)
				{
					return 0;
				}
				return 3;
			})
			);
		}
	}

	public class VRcation : CardRules
	{
		/// <summary>
		/// The click loss is skipped when the Runner has no clicks left. Played with the last
		/// click, it still draws 4 cards.
		/// </summary>
		public override void OnInstantiate() {

			// "Play: Draw 4 cards. Lose [click]"
			CardDefinitionUtilities.Instruction_DrawCards(AddPlayAbility(), PlayerSide.Runner, 4)
			.Instruction()
			.InstructionCondition(
				(data) => data.GameState.GetRemainingClicks(PlayerSide.Runner) > 0
			)
			.Effects((data) => new LoseClicksEffect(PlayerSide.Runner, 1));
		}
	}

	public class WildcatStrike : CardRules
	{
		/// <summary>
		/// The Corp picks exactly one mode. The outer draw helper is applied after the second mode
		/// label, so the 4-card draw belongs to that mode.
		/// </summary>
		public override void OnInstantiate()
		{
			// "Choose one: Runner draws 4 cards or Runner gains 6[Credits]."

			CardDefinitionUtilities.Instruction_DrawCards(
				AddPlayAbility()
				.Instruction()
				.Modes(PlayerSide.Corporation)
				.SelectionCount(1)
				.Mode("Runner gains 6{credit}")
				.Instruction()
				.Effects((data) => new GainCreditsEffect(PlayerSide.Runner, 6))
				.Mode("Runner draws 4 cards")
			,
			PlayerSide.Runner, 4
			);
		}
	}


	public class Carnivore : CardRules
	{
		/// <summary>
		/// The cost trashes 2 cards from the grip. The ability works only while accessing a card,
		/// and only once per turn.
		/// </summary>
		public override void OnInstantiate()
		{
			// "1[Memory Unit]
			AddStaticAbility((card) => new MemoryModifierState(1));

			// "Trash 2 cards from your grip: Trash the card you are
			// accessing. Use this ability only once per turn."
			CardDefinitionUtilities.OncePerTurn(
				AddPaidAbility(EffectCost.Trash(2, (gs) => gs.GetGripForRevealOrTrash(), "Trash 2 cards from your grip").AsCosts()).Description("Trash the card you are accessing. Use this ability only once per turn.").Access().Instruction().Effects((data) => new TrashEffect(data.GameState.AccessedCard))
			);

		}
	}

	public class DocklandsPass : CardRules
	{
		public override void OnInstantiate()
		{
			// "The first time each turn you breach HQ, access 1 additional card."
			AddStaticAbility((card) => new ModifyAccessAmountState(
				pd => {
					// This returns 1 only for an HQ breach when no HQ breach is in turn history
					// yet. It relies on the current breach not being recorded before this is
					// asked. A second HQ breach in the same turn gets 0.
					if (!pd.GameState.TurnHistory.None<BreachRecord>(br => br.BreachedServer is HQ) || !(pd.BreachedServer is HQ))
					{
						return 0;
					}

					return 1;
				}
			));
		}
	}


	public class DZMZOptimizer : CardRules
	{
		public override void OnInstantiate() {
			// "1[Memory Unit]
			AddStaticAbility((card) => new MemoryModifierState(1));

			// "The first program you install each turn costs 1[Credits] less to install."
			AddStaticAbility((card) => new ModifyCardCostState(pd => {
				// The discount of 1 applies only while no program install is in turn history. A
				// second program this turn pays full price.
				if (!pd.CardToModify.IsProgram || !pd.GameState.TurnHistory.None<InstallRecord>(ir => ir.InstalledCard.IsProgram))
				{
					return 0;
				}

				return -1;
			}));
		}
	}

	public class Pantograph : CardRules
	{
		/// <summary>
		/// This triggers on both stolen and scored cards. The grip install step offers a pass, so
		/// installing stays optional.
		/// </summary>
		public override void OnInstantiate() {
			// "1[Memory Unit]"
			AddStaticAbility((card) => new MemoryModifierState(1));

			// "Whenever another card is scored or stolen, gain 1[Credits]. Then you may install 1 card from your grip."
			AddTriggeredAbility(EventTrigger.OnOtherStolen, EventTrigger.OnOtherScored)
			.Instruction()
			.Effects(
				(data) => new GainCreditsEffect(PlayerSide.Runner, 1)
			)
			.Instruction()
			.ResolutionTimeActions(PantographRTA);

			AvailableAction[] PantographRTA(AbilityInvocationData data)
			{
				return data.GameState.GetGripForPlayOrInstall().Select(
					ci => new AvailableAction()
					{
						Type = PlayerActionType.InstallRunner,
						Card1 = ci
					}
				).Append(
					new AvailableAction()
					{
						Type = PlayerActionType.PassPriority
					}
				).ToArray();
			}
		}
	}

	public class Pennyshaver : CardRules {
		/// <summary>
		/// Credits are read after the 1 credit is placed, so a card holding 3 credits reaches 4 and
		/// all 4 are taken.
		/// </summary>
		public override void OnInstantiate() {
			// "1[Memory Unit]"
			AddStaticAbility((card) => new MemoryModifierState(1));

			// "After a successful run, place 1[Credits] on Pennyshaver."
			AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
			.Instruction()
			.Effects(
				(data) => new PlaceCreditsOnCardEffect(1, data.SourceCard)
			);

			// "1[Click]: Place 1[Credits] on Pennyshaver, then take all credits from it."
			AddPaidAbility(Costs.ONE_CLICK)
			.Description("Place 1{credit} on this hardware, then take all credits from it.")
			.Instruction()
			.Effects(
				(data) => new PlaceCreditsOnCardEffect(1, data.SourceCard)
			)
			.Instruction()
			.Effects(
				(data) => new TakeCreditsFromCardEffect(PlayerSide.Runner, data.SourceCard.Credits, data.SourceCard)
			);
		}
	}

	public class T400MemoryDiamond : CardRules
	{
		public override void OnInstantiate()
		{
			// 1[Memory Unit]
			AddStaticAbility((card) => new MemoryModifierState(1));
			// 1 additional max hand size
			AddStaticAbility((card) => new MaxHandSizeModifierStateEffect(1, PlayerSide.Runner));
		}
	}

	public class Ballista : CardRules
	{
		/// <summary>
		/// The trash option is disabled when the rig has no programs, which forces the end of the
		/// run. The TrashProgram branch jumps to "end" to skip the ETR step.
		/// </summary>
		public override void OnInstantiate()
		{
			// "[Subroutine] Trash 1 installed program or end the run."
			CardDefinitionUtilities.Instruction_EndTheRun(
				CardDefinitionUtilities.Instruction_TargetAndTrashOneProgram(
					AddSubroutineAbility("Trash 1 installed program or end the run.")
					.Instruction()
					.Choice("BallistaChoice", (data) => new SelectSimpleOptionRequest()
					{
						DecidingPlayer = PlayerSide.Corporation,
						Minimum = 1,
						Maximum = 1,
						Options = new List<string>() { "Trash 1 installed program", "End the run" },
						EnabledOptions = new List<bool>() { data.GameState.Rig.Any(ci => ci.IsProgram), true }
					})
					.Goto((data) => (data.DecisionResponses["BallistaChoice"] as SelectSimpleOptionResponse).ChosenIndices[0] == 0 ? "TrashProgram" : "ETR")
				)
				.Label("TrashProgram")
				.Goto((data) => "end")
			)
			.Label("ETR");
		}
	}

	public class Palisade : CardRules
	{
		/// <summary>
		/// The bonus applies only to a RemoteServer. Ice protecting a central server gets +0.
		/// </summary>
		public override void OnInstantiate()
		{
			// "While protecting a remote server, this ice gets +2 strength."
			StaticAbility_ModifyOwnStrength((pData) => pData.CardSource.Server is RemoteServer ? 2 : 0);

			// "[Subroutine] End the run."
			Subroutine_EndTheRun();
		}
	}
}
