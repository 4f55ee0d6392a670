/*
 * Rule scripts for a set of cards, each a CardRules subclass whose OnInstantiate registers paid,
 * triggered, static and subroutine abilities through a fluent builder. Each ability is a chain of
 * Instructions with conditions, choices, costs and effects. Effect lambdas return RulesEffect
 * objects or arrays for the engine to apply instead of changing game state directly. A choice made
 * in one instruction is read back by later instructions through AbilityInvocationData, so the
 * order of instructions in a chain matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Liberation
{
	/// <summary>
	/// Trash ability: the Runner names a card type, cards come off the top of the stack up to the
	/// second card of that type, any of that type may be installed for free, and the rest go back
	/// and the stack is shuffled.
	/// </summary>
	public class TheWizardsChest : CardRules
	{
		public override void OnInstantiate()
		{
			AddPaidAbility(Costs.TRASH)
				.AbilityCondition((data) =>
				{
					// Usable only when all three central servers have been run successfully
					// according to TurnHistory.
					return data.GameState.TurnHistory.SuccessfulHQRun() && data.GameState.TurnHistory.SuccessfulRnDRun() && data.GameState.TurnHistory.SuccessfulArchivesRun();
				})
				.Instruction()
				.Choice("wizards_chest_type", (data) =>
				{
					return new SelectSimpleOptionRequest()
					{
						DecidingPlayer = PlayerSide.Runner,
						Minimum = 1,
						Maximum = 1,
						Options = new List<string>() { "Hardware", "Program", "Resource" },
						EnabledOptions = new List<bool>() { true, true, true }
					};
				})
				.Instruction()
				.Effects((data) =>
				{
					// Reads the option picked by the Choice instruction above, so it must come
					// after that instruction.
					return new MoveCardsEffect(DetermineCardsToSetAside(data), CardInstanceZoneType.SetAside);
				})
				.Instruction()
				.ResolutionTimeActions(TheWizardsChestRTA)
				.Instruction()
				.Effects((data) =>
				{
					// Everything still set aside after the installs goes back to the stack and is
					// then shuffled: the non-matching cards and any matching card the Runner
					// passed on.
					return new RulesEffect[]
					{
						new MoveCardsEffect(data.GameState.SetAside, CardInstanceZoneType.Stack),
						new ShuffleEffect(CardInstanceZoneType.Stack)
					};
				});
		}

		/// <summary>
		/// Maps the option index to a card type; the mapping must keep the order of the Options
		/// list in the choice request.
		/// </summary>
		private CardType GetChosenType(AbilityInvocationData data)
		{
			int idx = data.GetSimpleOptionChoice();
			if (idx == 0)
			{
				return CardType.Hardware;
			}
			else if (idx == 1)
			{
				return CardType.Program;
			}
			else if (idx == 2)
			{
				return CardType.Resource;
			}
			Asserts.Unreachable();
			return CardType.None;
		}

		/// <summary>
		/// Walks the stack from the front and stops after the second card of the chosen type. If
		/// the stack has fewer than two such cards, the whole stack is set aside.
		/// </summary>
		private List<CardInstance> DetermineCardsToSetAside(AbilityInvocationData data)
		{
			CardType chosenType = GetChosenType(data);
			List<CardInstance> stack = data.GameState.Stack;
			List<CardInstance> setAside = new List<CardInstance>();
			int cardCount = 0;
			foreach (CardInstance card in stack)
			{
				// Each card is added before its type is checked, so the matching card that ends
				// the loop is included. Example with Hardware chosen: [Program, Hardware,
				// Resource, Hardware, Event] sets aside the first four cards.
				setAside.Add(card);

				if (card.Info.Type == chosenType)
				{
					++cardCount;

					if (cardCount == 2)
					{
						break;
					}
				}
			}

			return setAside;
		}

		/// <summary>
		/// Offers one cost-free runner install for each set-aside card of the chosen type, plus a
		/// pass action to stop installing.
		/// </summary>
		private AvailableAction[] TheWizardsChestRTA(AbilityInvocationData data)
		{
			CardType chosenType = GetChosenType(data);
			return data.GameState.SetAside
				.Where(card => card.Info.Type == chosenType)
				.ToList().Select(ci => new AvailableAction()
				{
					Type = PlayerActionType.InstallRunner,
					Card1 = ci,
					IgnoreAllCosts = true
				}).Append(new AvailableAction()
				{
					Type = PlayerActionType.PassPriority
				}).ToArray();
		}
	}

	/// <summary>
	/// Optional trigger on rez during a run on this ice's server: the Corp may install a non-agenda
	/// card from HQ or Archives anywhere except this server.
	/// </summary>
	public class AblativeBarrier : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnRez)
				.Threat(3)
				.Optional()
				.TriggerCondition((data) =>
				{
					// Compares the server of the current run with the server this ice is installed
					// in.
					return data.GameState.CurrentServer == data.SourceCard.Server;
				})
				.Instruction()
				.ResolutionTimeActions(AblativeBarrierRTA);

			// The local function only builds the action list; it is referenced by the chain above
			// and registers nothing itself.
			AvailableAction[] AblativeBarrierRTA(AbilityInvocationData data)
			{
				List<CardInstance> cardCandidates = new List<CardInstance>();
				cardCandidates.AddRange(data.GameState.HQ.Hand.Where(ci => ci.Info.Type != CardType.Agenda));
				// Cards in Archives are offered regardless of their face-up or face-down state;
				// only agendas are excluded from both zones.
				cardCandidates.AddRange(data.GameState.Archives.Discard.Where(ci => ci.Info.Type != CardType.Agenda));

				return cardCandidates.Select(ci => new AvailableAction()
				{
					Type = PlayerActionType.InstallCorp,
					Card1 = ci,
					ProhibitedServers = new List<Server>() { data.SourceCard.Server },
				}).Append(new AvailableAction()
				{
					Type = PlayerActionType.PassPriority
				}).ToArray();
			}

			// Runs after the local function's declaration, so this end-the-run subroutine is still
			// registered in order after the triggered ability.
			Subroutine_EndTheRun();
		}
	}

	/// <summary>
	/// Subroutines in order: 2 net damage, then two identical trash-to-end-the-run subroutines.
	/// </summary>
	public class Boto : CardRules
	{
		public override void OnInstantiate()
		{
			AddStaticAbility((card) =>
			{
				return new ModifyCardStrengthState((data) =>
				{
					// Adds +2 strength only when the card being modified is this ice itself, and 0
					// for every other card.
					return data.CardSource == data.CardToModify ? 2 : 0;
				});
			}).Threat(4);

			// Each call registers a new, separate subroutine, which is how the same subroutine
			// appears twice.
			void Chomp()
			{
				AddSubroutineAbility("You may trash 1 card from HQ to end the run.")
					.Instruction()
					.NestedEffectCost(Costs.EffectCost.Trash(1, (gs) => gs.HQ.Hand, "Trash 1 card from HQ "))
					.IfPaid()
					.Instruction()
					.Effects((data) =>
					{
						return new EndTheRunEffect();
					});
			}

			Subroutine_Damage(2, DamageType.Net);
			Chomp();
			Chomp();
		}
	}

	public class Capacitor : CardRules
	{
		public override void OnInstantiate()
		{
			// Flat +2 strength while the Runner has any tags; the number of tags does not matter.
			StaticAbility_ModifyOwnStrength((pData) =>
			{
				return pData.GameState.IsRunnerTagged() ? 2 : 0;
			});

			AddSubroutineAbility()
				.Description("Gain 1{credit} for each tag the Runner has")
				.Instruction()
				.Effects((data) =>
				{
					// Gains one credit per tag, so with zero tags the gain is 0.
					return new GainCreditsEffect(PlayerSide.Corporation, data.GameState.Tags);
				});

			Subroutine_EndTheRun();
		}
	}

	public class CloudEater : CardRules
	{
		public override void OnInstantiate()
		{
			// When an encounter with this ice ends, if it was rezzed this turn, the Runner must
			// take 2 tags or 3 net damage, or else the Corp trashes an installed Runner card.
			AddTriggeredAbility(EventTrigger.OnEncounterEnd)
				.AbilityCondition((data) =>
				{
					// Looks for a RezRecord in TurnHistory whose rezzed card is this ice.
					return data.GameState.TurnHistory.Any<RezRecord>((rr) => rr.RezzedCard == data.SourceCard);
				})
				.Instruction()
				.NestedCost((data) =>
				{
					// Two cost options the Runner chooses between; refusing both leads to the
					// IfNotPaid branch.
					return new NestedCost()
					{
						CostOptions = new Costs[]
						{
							new Costs()
							{
								EffectCosts = new List<Costs.EffectCost>()
								{
									new Costs.EffectCost()
									{
										EffectsFunc = (c, cards) => new List<RulesEffect>() { new TagsEffect(2) }
									}
								}
							},
							new Costs()
							{
								EffectCosts = new List<Costs.EffectCost>()
								{
									new Costs.EffectCost()
									{
										EffectsFunc = (c, cards) => new List<RulesEffect>() { new DamageEffect(3, DamageType.Net).WithRunnerResponsible() }
									}
								}
							},
						},
						Side = PlayerSide.Runner,
						SpendingType = SpendingType.Use
					};
				})
				.IfNotPaid()
				.Instruction()
				.Targets_CorpPicksOneOf((data) => data.GameState.GetInstalledRunnerCards())
				.Effects((data) => new TrashEffect(data.GetTarget()));

			AddSubroutineAbility("Trash 1 installed Runner card.")
				.Instruction()
				.Targets_CorpPicksOneOf((data) => data.GameState.GetInstalledRunnerCards())
				.Effects((data) => new TrashEffect(data.GetTarget()));
			AddSubroutineAbility("Give the Runner 2 tags.")
				.Instruction()
				.Effects((data) => new TagsEffect(2));
			Subroutine_Damage(3, DamageType.Net);
		}
	}

	public class Jaguarundi : CardRules
	{
		public override void OnInstantiate()
		{
			// On encounter the Runner spends a click or takes 1 tag.
			AddTriggeredAbility(EventTrigger.OnEncounter)
				.Threat(4)
				.Instruction_NestedCost(PlayerSide.Runner, (data) => Costs.ONE_CLICK)
				.IfNotPaid()
				.Instruction()
				.Effects((data) =>
				{
					return new TagsEffect(1);
				});

			AddSubroutineAbility("Give the Runner 1 tag.")
				.Instruction()
				.Effects((data) =>
				{
					return new TagsEffect(1);
				});

			AddSubroutineAbility("If the Runner is tagged, do 1 core damage.")
				.Instruction()
				.Effects((data) =>
				{
					// When the Runner is untagged, the lambda returns null instead of a damage
					// effect.
					if (!data.GameState.IsRunnerTagged())
					{
						return null;
					}
					return new DamageEffect(1, DamageType.Core);
				});
		}
	}

	public class Logjam : CardRules
	{
		public override void OnInstantiate()
		{
			StaticAbility_CanBeAdvanced();
			StaticAbility_StrengthPerAdvancement();
			AddTriggeredAbility(EventTrigger.OnRez)
				.Instruction()
				.Effects((data) =>
				{
					// Counter count is the number of distinct card types among face-up cards in
					// Archives, plus one. Face-up Operation, Operation and ICE give 2 + 1 = 3
					// advancement counters, and an empty Archives gives 1. Because of the static
					// abilities above, each counter also adds strength.
					return new MoveCounterEffect(
						data.GameState.Archives.Discard
							.Where(c => c.CardState == CardState.FaceUp)
							.Select(c => c.Info.Type)
							.Distinct().Count() + 1, CounterType.Advancement, null, data.SourceCard);
				});

			// Gains 2 credits and then ends the run in one subroutine, followed by two plain
			// end-the-run subroutines.
			AddSubroutineAbility()
				.Description("Gain 2{credit}. End the run.")
				.Instruction()
				.Effects((data) =>
				{
					return new GainCreditsEffect(PlayerSide.Corporation, 2);
				})
				.Instruction_EndTheRun();
			Subroutine_EndTheRun();
			Subroutine_EndTheRun();
		}
	}

	public class LycianMultiMunition : CardRules
	{
		public override void OnInstantiate()
		{
			// On rez the Corp picks one to three subtypes. Each pick creates its own subtype
			// state, which expires as soon as this card is no longer rezzed.
			AddTriggeredAbility(EventTrigger.OnRez)
				.Instruction()
				.Choice((data) =>
				{
					return new SelectSimpleOptionRequest()
					{
						DecidingPlayer = PlayerSide.Corporation,
						Minimum = 1,
						Maximum = 3,
						Options = new List<string>() { "Sentry", "Code Gate", "Barrier" },
						EnabledOptions = new List<bool>() { true, true, true }
					};
				})
				.Effects((data) =>
				{
					RulesEffect[] effects = data.GetSimpleOptionChoices().Select((idx) =>
					{
						// The index-to-subtype array must keep the order of the Options list.
						Subtype newSubType = new Subtype[] { Subtype.Sentry, Subtype.CodeGate, Subtype.Barrier }[idx];
						SubtypeModiferState state = new SubtypeModiferState(newSubType)
						{
							StateBasedExpirationFunc = (staticStateData) => !staticStateData.SourceCard.IsRezzed
						};

						return new StateCreationEffect(state, RulesScope.None, data.SourceCard);
					}).ToArray();

					return effects;
				});

			// Derezzes at the end of either player's turn, which also ends the chosen subtypes
			// through their expiration check.
			AddTriggeredAbility(EventTrigger.OnCorpTurnEnd, EventTrigger.OnRunnerTurnEnd)
				.Instruction()
				.Effects((data) =>
				{
					return new DerezEffect(data.SourceCard);
				});

			AddSubroutineAbility("If this ice is a code gate, the Runner loses {click} and 1{credit}.")
				.Instruction()
				.InstructionCondition((data) => data.SourceCard.GetFinalSubtypes().Contains(Subtype.CodeGate))
				.Effects((data) =>
				{
					return new RulesEffect[]
					{
						new LoseCreditsEffect(PlayerSide.Runner, 1),
						new LoseClicksEffect(PlayerSide.Runner, 1)
					};
				});

			AddSubroutineAbility("If this ice is a sentry, trash 1 installed program.")
				.Instruction_TargetAndTrashOneProgram()
				.InstructionCondition((data) => data.SourceCard.GetFinalSubtypes().Contains(Subtype.Sentry));

			AddSubroutineAbility("If this ice is a barrier, gain 1{credit} and end the run.")
				.Instruction()
				.InstructionCondition((data) => data.SourceCard.GetFinalSubtypes().Contains(Subtype.Barrier))
				.Effects((data) =>
				{
					return new RulesEffect[]
					{
						new GainCreditsEffect(PlayerSide.Corporation, 1),
						new EndTheRunEffect()
					};
				});
		}
	}

	public class MIC : CardRules
	{
		public override void OnInstantiate()
		{
			// Trash to make the Runner spend a click or have the run end. Usable only during a run
			// on this server.
			AddPaidAbility(Costs.TRASH)
			.Description("End the run unless the Runner spends {click}. Use this ability only during a run on this server.")
			.Instruction_NestedCost(PlayerSide.Runner, (data) => Costs.ONE_CLICK)
			.IfNotPaid()
			.Instruction()
			.Effects((data) =>
			{
				return new EndTheRunEffect();
			})
			.OnlyDuringRunOnThisServer();

			AddSubroutineAbility("The Runner loses 1 click.")
				.Instruction()
				.Effects((data) => new LoseClicksEffect(PlayerSide.Runner, 1));
			AddSubroutineAbility("The Runner loses 1 click.")
				.Instruction()
				.Effects((data) => new LoseClicksEffect(PlayerSide.Runner, 1));
			Subroutine_EndTheRun();
		}
	}

	public class Phoneutria : CardRules
	{
		public override void OnInstantiate()
		{
			// When this ice is passed, the Runner takes 1 tag if the grip holds at least four
			// cards.
			AddTriggeredAbility(EventTrigger.OnIcePassed)
				.TriggerCondition_ThisCard()
				.AbilityCondition((data) => data.GameState.GetGripForRevealOrTrash().Count >= 4)
				.Instruction()
				.Effects((data) => new TagsEffect(1));
			Subroutine_Damage(1, DamageType.Net);
			Subroutine_Damage(1, DamageType.Net);
		}
	}

	public class Piranhas : CardRules
	{
		public override void OnInstantiate()
		{
			// Base additional rez cost is 1 bad publicity. The alternative, removing a tag, can be
			// paid only while the Runner has a tag.
			Costs additionalCosts = new Costs()
			{
				EffectCosts = new List<Costs.EffectCost>()
				{
					new Costs.EffectCost()
					{
						EffectsFunc = (ctx, _) => new List<RulesEffect>() { new BadPublicityEffect(1) }
					}
				}
			};
			Costs alternative = new Costs()
			{
				EffectCosts = new List<Costs.EffectCost>()
				{
					new Costs.EffectCost()
					{
						CanBePaidFunc = (ctx) => ctx.GameState.Tags > 0,
						EffectsFunc = (ctx, _) => new List<RulesEffect>() { new RemoveTagEffect(1) }
					}
				}
			};
			additionalCosts.Alternatives = new List<Costs>() { alternative };
			AddAdditionalCost("As an additional cost to rez this ice, take 1 bad publicity or remove 1 tag.", SpendingType.Rez, additionalCosts);

			AddSubroutineAbility("You may draw 1 card.")
				.Instruction_May("Draw 1 card")
				.Effects((data) => new DrawCardsEffect(PlayerSide.Corporation, 1));

			AddSubroutineAbility("Do 1 net damage.")
				.Instruction()
				.Effects((data) => new DamageEffect(1, DamageType.Net));

			AddSubroutineAbility("End the run if there are more cards in HQ than in the grip.")
				.Instruction()
				.InstructionCondition((data) => data.GameState.HQ.Hand.Count > data.GameState.GetGripForRevealOrTrash().Count)
				.Effects((data) => new EndTheRunEffect());
		}
	}

	public class StarlitKnight : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnEncounter)
				.Threat(4)
				.Instruction()
				.Effects((data) =>
				{
					// Grants one end-the-run subroutine per tag for the rest of the run; with 0
					// tags the array is empty. Three tags give three extra subroutines, each with
					// a fresh id from GetNextId.
					RulesEffect[] effects = new RulesEffect[data.GameState.Tags];
					for (int i = 0; i < data.GameState.Tags; ++i)
					{
						Ability ability = new Ability()
						{
							AbilityType = AbilityType.Subroutine,
							AbilityId = data.GameState.GetNextId(),
							GrantedAbilityDuration = RulesScope.Run
						}.Description("End the run (added)").Instruction_EndTheRun();

						effects[i] = new GrantSubroutineEffect(data.SourceCard, ability);
					}

					return effects;
				});
			AddSubroutineAbility("Give the Runner 1 tag.")
				.Instruction()
				.Effects((data) => new TagsEffect(1));
			AddSubroutineAbility("Give the Runner 1 tag.")
				.Instruction()
				.Effects((data) => new TagsEffect(1));
		}
	}

	public class TatuBola : CardRules
	{
		public override void OnInstantiate()
		{
			// When this ice is passed, the Corp may swap it with an ICE from HQ. The 4 credits
			// follow only if the swap was paid.
			Ability substitution = AddTriggeredAbility(EventTrigger.OnIcePassed).Optional().TriggerCondition_ThisCard()
				.Instruction_NestedEffectCost(PlayerSide.Corporation, new Costs.EffectCost()
				{
					CanBePaidFunc = (effectCostData) => effectCostData.GameState.HQ.Hand.Any(c => c.Info.Type == CardType.ICE),
					Min = 1,
					Max = 1,
					SelectionFunc = (effectCostData) =>
					{
						return effectCostData.GameState.HQ.Hand.Where(c => c.Info.Type == CardType.ICE).ToList();
					},
					EffectsFunc = (effectCostData, cards) =>
					{
						// Min and Max are both 1, so exactly one card is selected and cards[0] is
						// that ICE.
						return new List<RulesEffect>() { new SwapCardLocationsEffect(effectCostData.SourceCard, cards[0]) };
					}
				})
				.IfPaid()
				.Instruction();

			// Effects is attached to the instruction returned after IfPaid, which is why the
			// credit gain depends on the swap.
			substitution.Effects((data) =>
			{
				return new GainCreditsEffect(PlayerSide.Corporation, 4);
			});
			Subroutine_EndTheRun();
		}
	}
}
