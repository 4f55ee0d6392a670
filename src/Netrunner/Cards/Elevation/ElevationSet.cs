/*
 * Defines the rules for a set of cards: each class overrides OnInstantiate to register triggered
 * or paid abilities through a fluent builder. Conditions read live game state or the turn history,
 * and effects come back as RulesEffect arrays that the engine resolves. Several cards build
 * resolution-time action lists, and each such list ends with a PassPriority entry so the player
 * can decline. Dual-faced cards register a private nested flip-side class, and each face's ability
 * flips the card back to the other face.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using System.Linq;
using Netrunner.Protocol;
using System;

namespace Netrunner.Cards.Elevation {
	/// <summary>
	/// The two faces' memory conditions are exclusive. The front fires only when used memory equals
	/// total memory, for example 4 of 4. The back fires only when some memory is free, for example
	/// 3 of 4. A successful run therefore offers at most one face's optional bonus before the card
	/// flips.
	/// </summary>
	public class DewiSubrotoputriPedagogicalDhalang : CardRules {
		public override void OnInstantiate() {
			AddFlipSideRules<DewiSubrotoputriPedagogicalDhalang_FlipSide>();
			AddTriggeredAbility( EventTrigger.OnSuccessfulRun )
				.AbilityCondition( data => data.GameState.GetTotalMemory() == data.GameState.GetTotalMemoryUsed() )
				.Instruction().Optional()
				.Effects( data => new RulesEffect[] {
					new GainCreditsEffect( PlayerSide.Runner, 1 ),
					new FlipDualFaceCardEffect( data.SourceCard )
				} );
		}

		private class DewiSubrotoputriPedagogicalDhalang_FlipSide : CardRules {
			public override void OnInstantiate() {
				AddTriggeredAbility( EventTrigger.OnSuccessfulRun )
					.AbilityCondition( data => data.GameState.GetTotalMemory() > data.GameState.GetTotalMemoryUsed() )
					.Instruction().Optional()
					.Effects( data => new RulesEffect[] {
						new DrawCardsEffect( PlayerSide.Runner, 1 ),
						new FlipDualFaceCardEffect( data.SourceCard )
					} );
			}
		}
	}

	/// <summary>
	/// The front face checks at the end of the Corp action phase. If any operation record is
	/// already in this turn's history, the Corp gains 1 credit and flips the card; nothing here is
	/// optional.
	/// </summary>
	public class NebulaTalentManagementMakingStars : CardRules {
		public override void OnInstantiate() {
			AddFlipSideRules<NebulaTalentManagementMakingStars_FlipSide>();
			AddTriggeredAbility( EventTrigger.OnCorpActionPhaseEnd )
				.AbilityCondition( data =>
					data.GameState.TurnHistory.Any<EventOpRecord>( r => r.EventOpCardInfo.Type == CardType.Operation ) )
				.Instruction()
				.Effects( data => new RulesEffect[] {
					new GainCreditsEffect( PlayerSide.Corporation, 1 ),
					new FlipDualFaceCardEffect( data.SourceCard )
				} );
		}

		private class NebulaTalentManagementMakingStars_FlipSide : CardRules {
			public override void OnInstantiate() {
				// Both trigger conditions must hold: the played card is an operation, and no
				// operation record is in the turn history at the moment the trigger is checked. A
				// second operation in the same turn therefore gains no click.
				AddTriggeredAbility( EventTrigger.OnOtherPlayed )
					.TriggerCondition( data => data.GameState.TurnHistory.None<EventOpRecord>( r => r.EventOpCardInfo.Type == CardType.Operation ) )
					.TriggerCondition( data => data.TriggerParameters.SubjectCard.Info.Type == CardType.Operation )
					.Instruction()
					.Effects( data => new GainClicksEffect( PlayerSide.Corporation, 1 ) );
				// Only a successful run whose current target is HQ or R&D flips the card back to
				// its front face.
				AddTriggeredAbility( EventTrigger.OnSuccessfulRun )
					.TriggerCondition( data =>
						data.TriggerParameters.SubjectRun.CurrentTarget is HQ || data.TriggerParameters.SubjectRun.CurrentTarget is RnD )
					.Instruction()
					.Effects( data => new FlipDualFaceCardEffect( data.SourceCard ) );
			}
		}
	}

	public class LEOConstructionLaborSolutions : CardRules {
		public override void OnInstantiate() {
			// The trash cost draws its candidates from the helper below, so the ability can only
			// be paid while at least one qualifying card exists. OncePerTurn caps it at one run
			// ending per turn.
			var cost = Costs.EffectCost.Trash( 1, GetRezzedBioroidsInRootOrProtectingAttackedServer,
				"Trash 1 rezzed bioroid card in the root of or protecting the attacked server" );
			AddPaidAbility( cost.AsCosts() )
				.Description( "End the run" )
				.OncePerTurn()
				.Instruction_EndTheRun();
		}

		/// <summary>
		/// With no current server, the list is empty and nothing can be trashed. Otherwise the
		/// server's root cards and its ice are combined, and only cards that are both rezzed and
		/// bioroids are kept.
		/// </summary>
		private static List<CardInstance> GetRezzedBioroidsInRootOrProtectingAttackedServer( CGameState gameState ) {
			if ( gameState.CurrentServer == null ) {
				return new List<CardInstance>();
			}

			return gameState.CurrentServer.Root.Concat( gameState.CurrentServer.Ice )
				.Where( c => c.IsRezzed )
				.Where( c => c.IsBioroid ).ToList();
		}
	}

	public class MagdaleneKeinoChemutaiCryptarchitect : CardRules {
		public override void OnInstantiate() {
			// The optional trigger fires only if at least one card discarded to hand size is a
			// program or hardware. Other discarded cards are ignored by the action list below.
			AddTriggeredAbility( EventTrigger.OnDiscardToHandSize )
				.Optional()
				.TriggerCondition( data =>
					data.TriggerParameters.SubjectCardList.Any( c => c.IsProgramOrHardware ) )
				.Instruction()
				.ResolutionTimeActions( MagdaleneRTA );
		}

		/// <summary>
		/// Builds one install action per discarded program or hardware, plus a pass. For example, a
		/// discarded program, hardware and event yield three actions: two installs and a pass.
		/// </summary>
		private AvailableAction[] MagdaleneRTA( AbilityInvocationData data ) {
			return data.TriggerParameters.SubjectCardList
				.Where( c => c.IsProgramOrHardware )
				.Select( ci => new AvailableAction {
					Type = PlayerActionType.InstallRunner,
					Card1 = ci
				} )
				.Append( new AvailableAction {
					Type = PlayerActionType.PassPriority
				} )
				.ToArray();
		}
	}

	public class MuslihaTMultifariousMarketeer : CardRules {
		public override void OnInstantiate() {
			// The first instruction lets the Runner look at the top card of the stack. The second
			// instruction runs only if that card qualifies, and choice 0 reveals it and moves it
			// to the grip. Choice 1 yields an empty effect array, so the card stays where it is.
			AddTriggeredAbility( EventTrigger.OnRunnerTurnBegin )
				.Instruction()
				.Effects( data => new LookAtCardEffect(
					data.GameState.StackTop( 1 ), PlayerSide.Runner ) )
				.Instruction()
				.InstructionCondition( CardLookedAtIsIcebreakerOrRunEvent )
				.Choice( data => new SelectSimpleOptionRequest {
					DecidingPlayer = PlayerSide.Runner,
					Minimum = 1,
					Maximum = 1,
					Options = new List<string> { "Reveal and add to grip", "Decline" },
					EnabledOptions = new List<bool> { true, true }
				} )
				.Effects( data => data.GetSimpleOptionChoice() == 0
					? new RulesEffect[] {
						new RevealEffect( PlayerSide.Runner, GetCardLookedAt( data ) ),
						new MoveCardsEffect( GetCardLookedAt( data ), CardInstanceZoneType.Grip, false )
					}
					: Array.Empty<RulesEffect>() );
		}

		/// <summary>
		/// Any card with the Icebreaker subtype counts, whatever its type. The Run subtype counts
		/// only on an event. A null looked-at card fails the test.
		/// </summary>
		private bool CardLookedAtIsIcebreakerOrRunEvent( AbilityInvocationData data ) {
			var cardLookedAt = GetCardLookedAt( data );
			if ( cardLookedAt == null ) {
				return false;
			}

			return cardLookedAt.GetFinalSubtypes().Contains( Subtype.Icebreaker ) || ( cardLookedAt.Info.Type == CardType.Event &&
				cardLookedAt.GetFinalSubtypes().Contains( Subtype.Run ) );
		}

		/// <summary>
		/// Expects at most one entry in RunnerLookedAt and at most one card in it. With none, null
		/// is returned; with more than one, LINQ's SingleOrDefault throws.
		/// </summary>
		private CardInstance? GetCardLookedAt( AbilityInvocationData data ) {
			var cardsLookedAt = data.GameState.RunnerLookedAt.Values.SingleOrDefault();
			if ( cardsLookedAt == null ) {
				return null;
			}

			return cardsLookedAt.SingleOrDefault();
		}
	}

	public class PoetriLuxuryBrandsAlltheRage : CardRules {
		public override void OnInstantiate() {
			// After another card is scored, the Corp looks at the top 3 cards of R&D. The next
			// instruction then offers installs from that same top 3.
			AddTriggeredAbility( EventTrigger.OnOtherScored )
				.Instruction()
				.Effects( data => new LookAtCardEffect(
					data.GameState.RnDTop( 3 ), PlayerSide.Corporation ) )
				.Instruction()
				.ResolutionTimeActions( InstallFromRndRTA );

			// Local functions can be referenced before their declaration, which is why both
			// registrations can use them. Agendas are excluded, so at most 3 installs plus a pass
			// are offered.
			AvailableAction[] InstallFromRndRTA( AbilityInvocationData data ) {
				return data.GameState.RnDTop( 3 )
					.Where( ci => ci.Info.Type != CardType.Agenda )
					.Select( ci => new AvailableAction {
						Type = PlayerActionType.InstallCorp,
						Card1 = ci
					} )
					.Append( new AvailableAction {
						Type = PlayerActionType.PassPriority
					} )
					.ToArray();
			}

			// Offers every non-agenda card in HQ for install, plus a pass. It is used by the
			// stolen trigger registered below.
			AvailableAction[] InstallFromHqRTA( AbilityInvocationData data ) {
				return data.GameState.HQ.Hand
					.Where( ci => ci.Info.Type != CardType.Agenda )
					.Select( ci => new AvailableAction {
						Type = PlayerActionType.InstallCorp,
						Card1 = ci
					} )
					.Append( new AvailableAction {
						Type = PlayerActionType.PassPriority
					} )
					.ToArray();
			}

			AddTriggeredAbility( EventTrigger.OnOtherStolen )
				.Instruction()
				.ResolutionTimeActions( InstallFromHqRTA );
		}
	}

	public class PTUntaianLifesBuildingBlocks : CardRules {
		public override void OnInstantiate() {
			// At Corp turn end, the ability applies only with 3 or fewer cards in HQ. A 1-credit
			// nested cost gates it, and only if paid does the Corp pick an unrezzed advanceable
			// card to receive 1 advancement counter.
			AddTriggeredAbility( EventTrigger.OnCorpTurnEnd )
				.AbilityCondition( data => data.GameState.HQ.Hand.Count <= 3 )
				.Instruction_NestedCreditCost( 1 )
				.IfPaid()
				.Instruction()
				.Targets_CorpPicksOneOf( data => data.GameState.GetAdvanceableCards().Where( ci => !ci.IsRezzed ) )
				.Effects( data => new MoveCounterEffect( 1, CounterType.Advancement,
					null, data.GetTarget() ) );
		}
	}

	public class RyoPhoenixOnoOutoftheAshes : CardRules {
		public override void OnInstantiate() {
			AddTriggeredAbility( EventTrigger.OnSuccessfulRun )
				.TriggerCondition( FirstTimeThisTurnRunSuccessfulAfterSubResolved )
				.Instruction()
				.Targets_CorpPicksOneOf( data => data.GameState.HQ.Hand )
				.Effects( data => new RulesEffect[] {
					new TrashEffect( data.GetTarget() ),
					new GainCreditsEffect( PlayerSide.Runner, 1 )
				} );
		}

		/// <summary>
		/// Returns false if any earlier successful run this turn had a subroutine resolve between
		/// its start and its success. For example, run start t1, subroutine t2, success t3 ends the
		/// search at t3. Otherwise, it returns true only if a subroutine resolved after the latest
		/// run start.
		/// </summary>
		private bool FirstTimeThisTurnRunSuccessfulAfterSubResolved( AbilityInvocationData data ) {
			var history = data.GameState.TurnHistory;

			var runStarts = history.OfType<RunStartRecord>().ToList();

			// First, see if an earlier successful run this turn already had a subroutine resolve during it
			var successes = history.Where<RunSuccessStateRecord>( r => r.SuccessState == RunSuccessState.Successful ).ToList();
			foreach ( var success in successes ) {
				// Last with a predicate throws if no run start precedes a success, so every
				// success record needs an earlier run start record.
				var associatedRunStart = runStarts.Last( rs => rs.Timestamp < success.Timestamp );

				if ( history.Any<SubroutineResolvedRecord>( srr => srr.Timestamp > associatedRunStart.Timestamp
					&& srr.Timestamp < success.Timestamp ) ) {
					return false;
				}
			}

			// Now, see if there were any resolved subroutines after the most recent run start (i.e. the current run)
			var currentRunStart = history.LastOfTypeOrNull<RunStartRecord>();
			// The current run's start record must exist, because the timestamp comparison below
			// depends on it.
			Asserts.NotNull( currentRunStart );
			return history.Any<SubroutineResolvedRecord>( srr => srr?.Timestamp > currentRunStart.Timestamp );
		}
	}

	public class SynapseGlobalFasterThanThought : CardRules {
		public override void OnInstantiate() {
			// The trigger fires only while no TagsRemovedRecord is in this turn's history. The
			// follow-up reveal runs only if an install happened during resolution, and Single
			// requires exactly one install record.
			AddTriggeredAbility( EventTrigger.OnTagsRemoved )
				.TriggerCondition( data => data.GameState.TurnHistory.None<TagsRemovedRecord>() )
				.Instruction()
				.ResolutionTimeActions( InstallFromHQ )
				.SupressCheckpoint() // Oops we're already in a checkpoint so don't do another one
				.Instruction()
				.InstructionCondition( data => data.ResolutionHistory.Any<InstallRecord>() )
				.Effects( data => new RevealEffect( PlayerSide.Corporation,
					data.ResolutionHistory.OfType<InstallRecord>().Single().InstalledCard ) );

			// The clicked ability costs 1 click plus an effect cost that removes 1 tag. That cost
			// can be paid only while tags are above 0, and paying it grants the Corp 2 credits.
			var ab = AddPaidAbility( new Costs {
				Clicks = 1,
				EffectCosts = new List<Costs.EffectCost> {
					new() {
						CanBePaidFunc = data => data.GameState.Tags > 0,
						EffectsFunc = ( data, cards ) => new List<RulesEffect> { new RemoveTagEffect( 1 ) }
					}
				}
			} );
			ab.Instruction()
				.Effects( data => new GainCreditsEffect( PlayerSide.Corporation, 2 ) );
		}

		/// <summary>
		/// Every HQ card is offered with IgnoreAllCosts set, so the trigger's install is free. A
		/// pass lets the Corp skip it.
		/// </summary>
		private AvailableAction[] InstallFromHQ( AbilityInvocationData data ) {
			return data.GameState.HQ.Hand
				.Select( ci => new AvailableAction {
					Type = PlayerActionType.InstallCorp,
					Card1 = ci,
					IgnoreAllCosts = true
				} )
				.Append( new AvailableAction {
					Type = PlayerActionType.PassPriority
				} )
				.ToArray();
		}
	}

	public class TheZwickyGroupInvisibleHands : CardRules {
		public override void OnInstantiate() {
			// The optional trigger needs a credit gain whose source card is an operation or
			// agenda. It also needs no earlier such gain in this turn's history, so at most one
			// draw comes from this path per turn.
			AddTriggeredAbility( EventTrigger.OnCreditsGained )
				.Optional()
				.TriggerCondition( data => EffectIsFromAgendaOrOp( data.TriggerParameters.EffectSource ) )
				.TriggerCondition( IsFirstTime )
				.Instruction_DrawCards( PlayerSide.Corporation, 1 );
		}

		/// <summary>
		/// A null effect or a null source card yields false, so credit gains without a card source
		/// never count.
		/// </summary>
		private static bool EffectIsFromAgendaOrOp( RulesEffect? effect ) {
			var eventSource = effect?.Source;
			if ( eventSource == null ) {
				return false;
			}

			return eventSource.Info.Type == CardType.Operation || eventSource.Info.Type == CardType.Agenda;
		}

		private static bool IsFirstTime( AbilityInvocationData data ) {
			return data.GameState.TurnHistory.None<GainCreditsRecord>( gcr =>
				EffectIsFromAgendaOrOp( gcr.SourceEffect ) );
		}
	}

	public class TopanOrmasLeader : CardRules {
		public override void OnInstantiate() {
			var installAbility = AddPaidAbility( Costs.ONE_CLICK )
				.OncePerTurn()
				.Instruction()
				.ResolutionTimeActions( TopanRTA, rtaPrompt: "Install 1 card from your grip, paying 2{credit} less.");

			// The damage trigger matches only installs whose resolution-time action came from this
			// card's own paid ability. Installs made any other way cause no meat damage.
			AddTriggeredAbility( EventTrigger.OnOtherInstalled )
				.TriggerCondition( data => data.TriggerParameters.ResolutionTimeActionSourceActivation?.Ability == installAbility )
				.Instruction_Damage( 1, DamageType.Meat, true );

			// Offers every grip card that can be played or installed with a credit modifier of −2.
			// For example, a 5-credit card is offered at 3, matching the prompt.
			AvailableAction[] TopanRTA( AbilityInvocationData data ) {
				return data.GameState.GetGripForPlayOrInstall()
					.Select( ci => new AvailableAction {
						Type = PlayerActionType.InstallRunner,
						Card1 = ci,
						CreditCostModifier = -2
					} )
					.Append( new AvailableAction {
						Type = PlayerActionType.PassPriority
					} )
					.ToArray();
			}
		}
	}
}
