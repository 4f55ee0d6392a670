/*
 * Defines the rules for a set of cards: each class overrides OnInstantiate and registers paid,
 * triggered or static abilities through a chained builder. Costs say what is paid: clicks,
 * credits, trashing this card, or custom EffectCosts that pair a payability check, an optional
 * selection and the effects that paying produces. Conditions and Effects lambdas read the shared
 * GameState and TimingEngine when the ability is checked or resolves. Several cards hand a
 * generator method to Instruction_RegisterBreachReplacement, so a replacement ability is built
 * only when the linked successful-run trigger fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
	public class ArruaceirasCrew : CardRules
	{
		public override void OnInstantiate()
		{
			AddPaidAbility(new Costs()
			{
				EffectCosts = new List<Costs.EffectCost>()
				{
					new Costs.EffectCost()
					{
						// The custom cost can always be paid, and paying it yields a TagsEffect of
						// 1, so taking a tag is the price of the −2 strength.
						CanBePaidFunc = (effectCostData) => true,
						EffectsFunc = (effectCostData, cards) =>
						{
							return new List<RulesEffect>() { new TagsEffect(1) };
						}
					}
				}
			}).Description("The ice you are encountering gets −2 strength for the remainder of this encounter. Use this ability only once per turn.").AbilityCondition(data =>
			{
				// Limits activation to an encounter, because the effect below reads EncounteredIce
				// without a null check.
				return data.GameState.EncounteredIce != null;
			}).OncePerTurn().Instruction().Effects(data =>
			{
				// The Encounter scope ends the modifier with the encounter, and OncePerTurn above
				// keeps it to one use per turn.
				return StateCreationEffect.CreateStrengthMod(RulesScope.Encounter, -2, data.GameState.EncounteredIce);
			});

			AddPaidAbility(new Costs()
			{
				TrashThis = true,
				Credits = 2
			}).Description("Trash the ice you are encountering if its strength is 0 or less.").AbilityCondition(data =>
			{
				return data.GameState.EncounteredIce != null;
			}).Instruction().Effects(data =>
			{
				// Strength is tested when the effect resolves, not in the AbilityCondition, and
				// uses final strength after modifiers: an ice of strength 2 reduced by the first
				// ability gives 2 − 2 = 0, which is not above 0, so it is trashed.
				if (data.GameState.EncounteredIce.GetFinalStrength() > 0)
				{
					return null;
				}
				return new TrashEffect(data.GameState.EncounteredIce);
			});
		}
	}

	public class BeatrizFriereGonzalez : CardRules
	{
		public override void OnInstantiate()
		{
			// Two clicks start a run on HQ; the linked trigger checks that the run is still on HQ
			// when it succeeds before registering the breach replacement.
			AddPaidAbility(new Costs() { Clicks = 2 }).Instruction_RunHQ().LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(data =>
			{
				return data.GameState.CurrentServer is HQ;
			}).Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
		}

		/// <summary>
		/// The replacement first creates a run-scoped +1 access against R&amp;D and then breaches
		/// R&amp;D, so the extra access is in place when that breach happens.
		/// </summary>
		private Ability BreachReplacementGenerator()
		{
			return CreateBreachReplacementTrigger().Instruction().Effects(data =>
			{
				return new RulesEffect[] { new StateCreationEffect(ModifyAccessAmountState.AgainstRnD(1), RulesScope.Run), new BreachServerEffect(data.GameState.RnD) };
			});
		}
	}

	public class DebbieDowntownMoreira : CardRules
	{
		public override void OnInstantiate()
		{
			// Threat(4) gates this install trigger, which puts 2 credits on this card.
			AddTriggeredAbility(EventTrigger.OnInstall).Threat(4).Instruction().Effects(data =>
			{
				return new PlaceCreditsOnCardEffect(2, data.SourceCard);
			});
			AddTriggeredAbility(EventTrigger.OnOtherPlayed).TriggerCondition(data =>
			{
				// Both tests are needed: the played card must have the Run subtype and be of type
				// Event.
				return data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.Run) && data.TriggerParameters.SubjectCard.Info.Type == CardType.Event;
			}).Instruction().Effects(data =>
			{
				return new PlaceCreditsOnCardEffect(1, data.SourceCard);
			});
			AddPaidAbility(Costs.ONE_CLICK).Instruction_RunAnyServer();

			AddStaticAbility(card =>
			{
				// Hosted credits pay only during a run whose top run structure comes from an
				// ability of this card, such as the one-click run above; the null-conditional
				// chain yields null when there is no run structure.
				return new HostedCreditsCanPayForExpenditureState_TypeOnly(pData => pData.GameState.RunState != RunState.None && pData.TimingEngine.GetTopRunStructureOrNull()?.AbilitySource?.Data?.SourceCard == pData.CardSource);
			});
		}
	}

	public class EruAyasePessoa : CardRules
	{
		public override void OnInstantiate()
		{
			// The cost is one click plus taking one tag through an always-payable effect cost.
			var gainTagCost = new Costs()
			{
				Clicks = 1,
				EffectCosts = new List<Costs.EffectCost>()
				{
					new Costs.EffectCost()
					{
						CanBePaidFunc = (effectCostData) => true,
						EffectsFunc = (effectCostData, cards) =>
						{
							return new List<RulesEffect>() { new TagsEffect(1) };
						}
					}
				}
			};

			// OncePerTurn limits the Archives run; on success at Archives the breach is replaced
			// by the generator below.
			AddPaidAbility(gainTagCost).OncePerTurn().Instruction_RunArchives().LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(data =>
			{
				return data.GameState.CurrentServer is Archives;
			}).Instruction_RegisterBreachReplacement(BreachReplacementGenerator);

			// Fires when R&D is breached while the current server is Archives, the situation the
			// replacement creates, and adds one access against R&D for the run.
			AddTriggeredAbility(EventTrigger.OnBreach).Threat(3).TriggerCondition(data =>
			{
				return data.TimingEngine.GetBreachedServer() is RnD;
			}).TriggerCondition(data=>
			{
				return data.GameState.CurrentServer is Archives;
			}).Instruction().Effects(dtData =>
			{
				return new StateCreationEffect(ModifyAccessAmountState.AgainstRnD(1), RulesScope.Run);
			});
		}

		private Ability BreachReplacementGenerator()
		{
			return CreateBreachReplacementTrigger().Instruction().Effects(data =>
			{
				// The replacement breaches R&D in place of the Archives breach.
				return new BreachServerEffect(data.GameState.RnD);
			});
		}
	}

	public class FriendofaFriend : CardRules
	{
		public override void OnInstantiate()
		{
			var gainCreditsRemoveTagCost = new Costs()
			{
				Clicks = 1,
				TrashThis = true
			};
			// Both abilities trash this card as part of their cost, so only one of them can ever
			// be used.
			AddPaidAbility(gainCreditsRemoveTagCost).Description("Gain 5{credit} and remove 1 tag.").Instruction().Effects(data =>
			{
				return new RulesEffect[] { new GainCreditsEffect(PlayerSide.Runner, 5), new RemoveTagEffect(1) };
			});

			var gainLotsGainTagCost = new Costs()
			{
				Clicks = 1,
				TrashThis = true
			};
			AddPaidAbility(gainLotsGainTagCost).Description("Gain 9{credit} and take 1 tag. Use this ability only if you are not tagged.").AbilityCondition(data =>
			{
				// Blocks the larger gain while the runner has any tag.
				return !data.GameState.IsRunnerTagged();
			}).Instruction().Effects(data =>
			{
				return new RulesEffect[] { new GainCreditsEffect(PlayerSide.Runner, 9), new TagsEffect(1) };
			});
		}
	}

	public class HannahWheelsPilintra : CardRules
	{
		public override void OnInstantiate()
		{
			// The first step gives back the spent click, then a remote run starts; the linked
			// trigger adds a tag only if that run ends unsuccessfully.
			AddPaidAbility(Costs.ONE_CLICK).OncePerTurn().Instruction().Effects(data =>
			{
				return new GainClicksEffect(PlayerSide.Runner, 1);
			}).Instruction_RunaRemote().LinkedTriggeredAbility(EventTrigger.OnUnsuccessfulRunEnded).TriggerCondition(data =>
			{
				// Tests the run's current target, not the current server, when deciding whether it
				// was a remote.
				return data.TriggerParameters.SubjectRun.CurrentTarget is RemoteServer;
			}).Instruction().Effects(data =>
			{
				return new TagsEffect(1);
			});

			var dynamicsCost = new Costs()
			{
				Clicks = 1,
				TrashThis = true
			};

			// Two Instruction steps in order: gain two clicks, then remove one tag.
			AddPaidAbility(dynamicsCost).Instruction().Effects(data =>
			{
				return new GainClicksEffect(PlayerSide.Runner, 2);
			}).Instruction().Effects(data =>
			{
				return new RemoveTagEffect(1);
			});
		}
	}

	public class JuliMoreiraLee : CardRules
	{
		public override void OnInstantiate()
		{
			// Four power counters are loaded on install and the card is trashed once they run out.
			LoadCounters(EventTrigger.OnInstall, 4, CounterType.Power);
			WhenCountersEmpty_Trash(CounterType.Power);
			// Counts only click-costing abilities of resources that were installed when activated,
			// and only if turn history shows no such use before.
			AddTriggeredAbility(EventTrigger.OnAbilityUsed).TriggerCondition(RunnerHasNotTakenActionOnInstalledResourceThisTurn)
				.TriggerCondition(data => data.TriggerParameters.SubjectAbility.ActivationCost.Clicks > 0)
				.TriggerCondition(data => data.TriggerParameters.SubjectCard?.Info?.Type == CardType.Resource)
				.TriggerCondition(data => data.TriggerParameters.SubjectCardWasInstalledWhenActivated)
				.Instruction().Effects(data => new RulesEffect[] { new MoveCounterEffect(1, CounterType.Power, data.SourceCard, null), new GainClicksEffect(PlayerSide.Runner, 1) });
		}

		private bool RunnerHasNotTakenActionOnInstalledResourceThisTurn(AbilityInvocationData data)
		{
			// Any<AbilityUsedRecord> scans only the history records of that type, using the same
			// three tests as the trigger conditions.
			return !data.GameState.TurnHistory.Any<AbilityUsedRecord>(r => r.AbilityUsed.ActivationCost.Clicks > 0 && r.CardWasInstalled && r.Card?.Info?.Type == CardType.Resource);
		}
	}

	public class LagoParanoaShelter : CardRules
	{
		public override void OnInstantiate()
		{
			var cost = new Costs.EffectCost()
			{
				CanBePaidFunc = data => data.GameState.Stack.Any(),

				EffectsFunc = (data, _) =>
				{
					return new List<RulesEffect>() { new TrashEffect(data.GameState.StackTop(1), false) };
				}
			};

			// Optional trigger for a Corp install that can be in root, only when turn history has
			// no install record of such a card; the draw happens only if the cost was paid.
			AddTriggeredAbility(EventTrigger.OnOtherCorpCardInstalled).Optional().TriggerCondition(data => data.TriggerParameters.SubjectCard.CanBeInRoot)
				.TriggerCondition(data => data.GameState.TurnHistory.None<InstallRecord>(r => r.InstalledCard.CanBeInRoot)).Instruction_NestedEffectCost(cost).IfPaid().Instruction_DrawCards(PlayerSide.Runner, 1);
		}
	}

	public class ManuelLattesdeMoura : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnBreach).TriggerCondition(data =>
			{
				// The breach must be on HQ or R&D and the runner must be tagged; the extra access
				// lasts for the run.
				return data.GameState.CurrentServer is HQ || data.GameState.CurrentServer is RnD;
			}).TriggerCondition(data=>
			{
				return data.GameState.IsRunnerTagged();
			}).Instruction().Effects(dtData =>
			{
				return new StateCreationEffect(ModifyAccessAmountState.AgainstHQOrRnD(1), RulesScope.Run);
			});

			AddStaticAbility(card =>
			{
				return new AddAdditionalCostState(ExtraCostToTrashThis);
			}).Threat(3);
		}

		/// <summary>
		/// Returns an extra cost only when the card being modified is this card; for any other card
		/// it returns null.
		/// </summary>
		private AdditionalCost ExtraCostToTrashThis(AddAdditionalCostState.PredicateData pData)
		{
			AdditionalCost ret = null;
			if(pData.CardToModify == pData.CardSource)
			{
				ret = new AdditionalCost("As an additional cost to trash this resource with the basic action, the Corp must trash 1 card from HQ.", SpendingType.TrashRunner, Costs.EffectCost.Trash(1, gs => gs.HQ.Hand, "Trash 1 card from HQ").AsCosts());
			}
			return ret;
		}
	}

	public class PrettyMarydaSilva : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnBreach).TriggerCondition(data =>
			{
				return data.TriggerParameters.SubjectServer is RnD;
			}).AbilityCondition(data => data.GameState.CalculateHQorRnDNonRootAccessLimit(data.TriggerParameters.SubjectServer) > 1).Instruction().Effects(dtData =>
			{
				return new StateCreationEffect(ModifyAccessAmountState.AgainstRnD(1), RulesScope.Breach);
			});
		}
	}

	public class UrbanArtVernissage : CardRules
	{
		public override void OnInstantiate()
		{
			// Exactly one installed Trojan program that is not a Virus must be chosen, so cards[0]
			// is the whole selection; paying moves it to the Grip.
			var reshuffleIntoDeck = new Costs.EffectCost()
			{
				CanBePaidFunc = effectCostData => (effectCostData.GameState.Rig.Any(cdi => cdi.IsProgram && cdi.GetFinalSubtypes().Contains(Subtype.Trojan) && !cdi.GetFinalSubtypes().Contains(Subtype.Virus))),
				Min = 1,
				Max = 1,
				SelectionFunc = (effectCostData) =>
				{
					return effectCostData.GameState.Rig.FindAll(cdi => cdi.IsProgram && cdi.GetFinalSubtypes().Contains(Subtype.Trojan) && !cdi.GetFinalSubtypes().Contains(Subtype.Virus));
				},
				EffectsFunc = (effectCostData, cards) =>
				{
					return new List<RulesEffect>() { new MoveCardsEffect(cards[0], CardInstanceZoneType.Grip) };
				}
			};

			// Optional at the start of the runner's turn; the 2 credits are placed only if the
			// cost was paid.
			AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).Optional().Instruction_NestedEffectCost(reshuffleIntoDeck).IfPaid().Instruction().Effects(data =>
			{
				return new PlaceCreditsOnCardEffect(2, data.SourceCard);
			});

			AddStaticAbility(card =>
			{
				// Credits hosted here can pay only when the spending type is Install.
				return new HostedCreditsCanPayForExpenditureState_TypeOnly(pData => pData.SpendingType == SpendingType.Install);
			});
		}
	}

	public class ValentinaFerreiraCarvalho : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnTagsRemoved).TriggerCondition(data =>
			{
				// Pays 1 credit only when the runner instigated the tag removal.
				return data.TriggerParameters.EffectSource.Instigator == PlayerSide.Runner;
			}).Instruction().Effects(data =>
			{
				return new GainCreditsEffect(PlayerSide.Runner, 1);
			});

			AddTriggeredAbility(EventTrigger.OnInstall).Threat(3).Optional().TriggerCondition(data =>
			{
				// The install reward is offered only when the runner is the active player, as a
				// choice between removing a tag and gaining 2 credits.
				return data.GameState.GetActivePlayer() == PlayerSide.Runner;
			}).Instruction().Options().Option("Remove 1 tag").Instruction().Effects(data =>
			{
				return new RemoveTagEffect(1);
			}).Option("Gain 2{credit}").Instruction().Effects(data =>
			{
				return new GainCreditsEffect(PlayerSide.Runner, 2);
			});
		}
	}

	public class BrasiliaGovernmentGrid : CardRules
	{
		public override void OnInstantiate()
		{
			// The cost derezzes one rezzed ice other than the ice that triggered the ability; it
			// cannot be paid if no such ice exists.
			Costs.EffectCost treatIceAsDerezzed = new Costs.EffectCost()
			{
				CanBePaidFunc = (effectCostContext) =>
				{
					CardInstance installedIce = effectCostContext.AbilityInvocationData.TriggerParameters.SubjectCard;
					return effectCostContext.GameState.GetAllIce().Any(ice => ice != installedIce && ice.IsRezzed);
				},
				Min = 1,
				Max = 1,
				SelectionFunc = (effectCostContext) =>
				{
					CardInstance installedIce = effectCostContext.AbilityInvocationData.TriggerParameters.SubjectCard;
					return effectCostContext.GameState.GetAllIce().Where(ice => ice != installedIce && ice.IsRezzed).ToList();
				},
				EffectsFunc = (effectCostContext, cards) =>
				{
					return new List<RulesEffect>() { new DerezEffect(cards[0]) };
				}
			};

			AddTriggeredAbility(EventTrigger.OnOtherRezzed).Optional().OncePerTurn().TriggerCondition(data =>
			{
				return data.TriggerParameters.SubjectCard.Info.Type == CardType.ICE;
			}).TriggerCondition(data =>
			{
				// Requires an active run on this card's server; the newly rezzed ice then gets +3
				// strength until the run ends.
				return data.GameState.RunState != RunState.None && data.GameState.CurrentServer == data.SourceCard.Server;
			}).Instruction_NestedEffectCost(treatIceAsDerezzed).IfPaid().Instruction().Effects(data =>
			{
				return StateCreationEffect.CreateStrengthMod(RulesScope.Run, 3, data.TriggerParameters.SubjectCard);
			});
		}
	}
}
