/*
 * Defines the rules for a set of cards, one class per card, each deriving from CardRules and
 * overriding OnInstantiate to register its abilities through a fluent builder. Triggered abilities
 * are keyed to game events, paid abilities carry a cost, and static abilities supply state
 * modifiers such as advancement cost or hand size. Each chained Instruction() call adds a step
 * that runs after the previous one. Targets, choices and conditions within a step read the shared
 * game state through data.GameState, and the step's Effects return the RulesEffect objects that
 * carry out the change. Apart from the ConfirmNoRezBeforeStartOfTurn flag, the classes keep no
 * state of their own.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Netrunner.Cards;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.MidnightSun {

    /// <summary>
    /// Registers three abilities: a noninteractive start-of-Runner-turn IdentifyMarkEffect, a
    /// 2-credit icebreaking ability with 2 as its break amount, and a pump scoped to the current
    /// encounter.
    /// </summary>
    public class TunnelVision : CardRules {
        public override void OnInstantiate() {
            AddTriggeredAbility(
                EventTrigger.OnRunnerTurnBegin
            ).AutoTrigger(
                AutoTriggerStep.Noninteractive
            ).Instruction().Effects(
                data => new IdentifyMarkEffect()
            );

            // Breaking requires the encountered ice's server to be non-null and equal to the
            // marked server. Without the null test, ice with no server and an unset mark would
            // compare equal and allow the break.
            AddPaidAbility(Costs.FromCredits(2)).Description(
                "Fill in when NRDB has card"
            ).Tag(AbilityTag.Icebreaking).IcebreakingConditions().AbilityCondition(
                data => data.GameState.EncounteredIce.Server != null &&
                    data.GameState.EncounteredIce.Server == data.GameState.MarkedServer
            ).Interface().IcebreakingInstruction(2).AutoBreak(2);

            StandardPumpAbility(2, 2, RulesScope.Encounter);
        }
    }

    /// <summary>
    /// When scored, the Runner loses 7 credits.
    /// </summary>
    public class ArtificialCryptocrash : CardRules {
        public override void OnInstantiate() {
            AddTriggeredAbility(EventTrigger.OnScore).Instruction().Effects(
                data => new LoseCreditsEffect(PlayerSide.Runner, 7)
            );
        }
    }

    /// <summary>
    /// Scoring requires trashing one other installed Corp card. The filter drops the source card,
    /// so the agenda can never pay this cost with itself. Once scored, it deals 2 meat damage.
    /// </summary>
    public class AzefProtocol : CardRules {
        public override void OnInstantiate() {
            AddAdditionalCost(
                "As an additional cost to score this agenda, trash 1 of your other installed cards.",
                SpendingType.Score,
                Costs.EffectCost.Trash(1, ecc => ecc.GameState.GetInstalledCorpCards().FindAll(
                    ci => ci != ecc.SourceCard
                ), "Trash 1 of your other installed cards").AsCosts()
            );

            AddTriggeredAbility(EventTrigger.OnScore)
                .Instruction_Damage(2, DamageType.Meat, true);
        }
    }

    /// <summary>
    /// Only this card's advancement cost changes, because every other card gets 0. Its cost rises
    /// by GripCountForRevealOrTrash; for example, a value of 3 adds 3.
    /// </summary>
    public class BloodintheWater : CardRules {
        public override void OnInstantiate() {
            AddStaticAbility_AlwaysActive(card => new ModifyAdvanceCostState(
                data => data.CardSource == data.CardToModify
                    ? data.GameState.GripCountForRevealOrTrash
                    : 0
            ));
        }
    }

    /// <summary>
    /// When scored, the Corp may pick one rezzed installed card, and that card is derezzed.
    /// Unrezzed cards are never offered.
    /// </summary>
    public class ElivagarBifurcation : CardRules {
        public override void OnInstantiate() {
            AddTriggeredAbility(
                EventTrigger.OnScore
            ).Optional().Instruction().Targets_CorpPicksOneOf(
                data => data.GameState.GetInstalledCorpCards().Where(c => c.IsRezzed)
            ).Effects(
                data => new DerezEffect(data.GetTarget())
            );
        }
    }

    /// <summary>
    /// Lowers only this agenda's advancement cost, by one for each Runner tag. With 2 tags the
    /// modifier is -2; with none it is 0.
    /// </summary>
    public class FreedomofInformation : CardRules {
        public override void OnInstantiate() {
            AddStaticAbility_AlwaysActive(card => new ModifyAdvanceCostState(
                pData => pData.CardToModify == pData.CardSource
                    ? -pData.GameState.Tags
                    : 0
            ));
        }
    }

    /// <summary>
    /// When scored, the ability offers the Corp the resolution-time actions built below.
    /// </summary>
    public class HybridRelease : CardRules {
        public override void OnInstantiate() {
            AddTriggeredAbility(EventTrigger.OnScore).Instruction()
                .ResolutionTimeActions(GenerateHybridReleaseRTAs);
        }

        /// <summary>
        /// Turns each face-down card in the Archives discard into an InstallCorp action, then
        /// always appends PassPriority, so the Corp can decline and still has that option when
        /// Archives holds no face-down cards. Two face-down cards give three actions.
        /// </summary>
        AvailableAction[] GenerateHybridReleaseRTAs(AbilityInvocationData data) {
            return data.GameState.Archives.Discard.Where(ci => ci.CardState == CardState.FaceDown)
                .Select(ci => new AvailableAction { Type = PlayerActionType.InstallCorp, Card1 = ci })
                .Append(new AvailableAction { Type = PlayerActionType.PassPriority })
                .ToArray();
        }
    }

    /// <summary>
    /// When scored, the Corp may trash one rezzed card. If that cost is paid, it chooses a card in
    /// the Rig whose cost is no higher than the trashed card's cost, and trashes it. Single()
    /// requires exactly one TrashRecord in the resolution history at this point, the one left by
    /// the cost. For example, trashing a 4-cost card makes every Rig card costing 4 or less a valid
    /// target.
    /// </summary>
    public class KimberliteField : CardRules {
        public override void OnInstantiate() {
            AddTriggeredAbility(
                EventTrigger.OnScore
            ).Optional().Instruction_NestedEffectCost(
                Costs.EffectCost.Trash(1, gs => gs.GetInstalledCorpCards().FindAll(
                    ci => ci.IsRezzed
                ), "Trash 1 of your rezzed cards")
            ).IfPaid().Instruction().NoTargetPrediction().Targets_CorpPicksOneOf(
                data => data.GameState.Rig.Where(
                    c => c.Info.Cost <= data.ResolutionHistory.OfType<TrashRecord>().Single().TrashedCard.Info.Cost
                ).ToList()
            ).Effects(
                data => new TrashEffect(data.GetTarget())
            );
        }
    }

    /// <summary>
    /// Two sequential steps: the Corp draws 3 cards, and then the discard step is skipped for this
    /// turn.
    /// </summary>
    public class Midnight3Arcology : CardRules {
        public override void OnInstantiate() {
            AddTriggeredAbility(
                EventTrigger.OnScore
            ).Instruction().Effects(
                data => new DrawCardsEffect(PlayerSide.Corporation, 3)
            ).Instruction().Effects(
                data => new SkipDiscardThisTurnEffect()
            );
        }
    }

    /// <summary>
    /// Lowers only this agenda's advancement cost, by the game state's CoreDamage count. With 2
    /// core damage the modifier is -2.
    /// </summary>
    public class OntologicalDependence : CardRules {
        public override void OnInstantiate() {
            AddStaticAbility_AlwaysActive(card => new ModifyAdvanceCostState(
                pData => pData.CardToModify == pData.CardSource
                    ? -pData.GameState.CoreDamage
                    : 0
            ));
        }
    }

    /// <summary>
    /// When scored, the Corp may choose to draw 1 card.
    /// </summary>
    public class PostTruthDividend : CardRules {
        public override void OnInstantiate() {
            AddTriggeredAbility(
                EventTrigger.OnScore
            ).Optional().Instruction().Effects(
                data => new DrawCardsEffect(PlayerSide.Corporation, 1)
            );
        }
    }

    /// <summary>
    /// Fires only if no card moved to Archives during this turn. The Corp may then pick a face-down
    /// agenda in Archives; it is revealed first and then moved into the Corp score pile.
    /// </summary>
    public class Regenesis : CardRules {
        public override void OnInstantiate() {
            AddTriggeredAbility(
                EventTrigger.OnScore
            ).AbilityCondition(
                data => data.GameState.TurnHistory.None<CardMovedRecord>(r => r.DestinationZone == CardInstanceZoneType.Archives)
            ).Optional().Instruction().Targets_CorpPicksOneOf(
                data => data.GameState.Archives.Discard.Where(
                    c => c.Info.Type == CardType.Agenda && c.CardState == CardState.FaceDown
                )
            ).Effects(
                data => new RulesEffect[]
                {
                    new RevealEffect(PlayerSide.Corporation, data.GetTarget()),
                    new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.CorpScorePile, false)
                }
            );
        }
    }

    /// <summary>
    /// The advancement cost reduction follows bad publicity but is capped at 4. With 2 bad
    /// publicity the modifier is -2; with 6 it is -4.
    /// </summary>
    public class RegulatoryCapture : CardRules {
        public override void OnInstantiate() {
            AddStaticAbility_AlwaysActive(card => new ModifyAdvanceCostState(
                pData => pData.CardToModify == pData.CardSource
                    ? -Math.Min(4, pData.GameState.BadPublicity)
                    : 0
            ));
        }
    }

    // Corps
    public class Bladderwort : CardRules {
        /// <summary>
        /// At the start of each Corp turn the Corp gains 1 credit. The credit-limit condition
        /// belongs only to the second step, so it gates the 1 net damage and never the gain. The
        /// damage applies when CorpCredits is 4 or less.
        /// </summary>
        public override void OnInstantiate() {
            ConfirmNoRezBeforeStartOfTurn = true;
            AddTriggeredAbility(
                EventTrigger.OnCorpTurnBegin
            ).Instruction().Effects(
                data => new GainCreditsEffect(PlayerSide.Corporation, 1)
            ).Instruction().InstructionCondition(
                data => data.GameState.CorpCredits <= 4
            ).Effects(
                data => new DamageEffect(1, DamageType.Net, true)
            );
        }
    }

    /// <summary>
    /// The card can be advanced. It triggers on access only while installed, so accessing it in any
    /// other zone gives nothing. The Runner takes one tag plus one per advancement token; 2 tokens
    /// give 3 tags.
    /// </summary>
    public class ChekistScion : CardRules {
        public override void OnInstantiate() {
            StaticAbility_CanBeAdvanced();
            AddTriggeredAbility(
                EventTrigger.OnAccessed
            ).TriggerCondition(
                data => data.SourceCard.Zone == CardInstanceZoneType.CorpInstalled
            ).Instruction().Effects(
                data => new TagsEffect(1 + data.SourceCard.AdvancementTokens)
            );
        }
    }

    /// <summary>
    /// Gains one power counter on rez and another at the start of each Corp turn, the latter during
    /// the AccumulateCreditsAndCounters auto-trigger step. The Runner's maximum hand size drops by
    /// the current counter count, and the Corp's is left unchanged. For example, after rez and two
    /// Corp turn starts it holds 3 counters, giving -3.
    /// </summary>
    public class DrVientianeKeeling : CardRules {
        public override void OnInstantiate() {
            AddTriggeredAbility(EventTrigger.OnRez).Instruction_PlaceCountersOnThis(CounterType.Power, 1);
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).AutoTrigger(AutoTriggerStep.AccumulateCreditsAndCounters)
                .Instruction_PlaceCountersOnThis(CounterType.Power, 1);

            AddStaticAbility(card => new MaxHandSizeModifierStateEffect(
                pd => pd.SideToModify == PlayerSide.Runner
                    ? -pd.CardSource.PowerCounters
                    : 0
            ));
        }
    }

    /// <summary>
    /// The card can be advanced. The paid ability spends 2 of its advancement tokens to give 1 tag,
    /// and its condition allows it only while the Corporation is the active player.
    /// </summary>
    public class DragoIvanov : CardRules {
        public override void OnInstantiate() {
            StaticAbility_CanBeAdvanced();
            Ability advanceAbility = AddPaidAbility(new Costs {AdvancementTokens = 2});
            advanceAbility.AbilityCondition(data => data.GameState.GetActivePlayer() == PlayerSide.Corporation)
                .Instruction().Effects(data => new TagsEffect(1));
        }
    }

    /// <summary>
    /// At the start of the Corp's turn, the Corp may trash this card. If it does, it searches its
    /// deck for one operation, reveals that card and adds it to hand.
    /// </summary>
    public class Gaslight : CardRules {
        public override void OnInstantiate() {
            ConfirmNoRezBeforeStartOfTurn = true;
            AddTriggeredAbility(
                EventTrigger.OnCorpTurnBegin
            ).Optional().Instruction_NestedCost(
                data => Costs.TRASH
            ).IfPaid().Instruction_SearchDeckForOneCard(
                (data, card) => card.Info.Type == CardType.Operation
            ).Instruction_RevealAndAddSearchedCardToHand();
        }
    }

    public class HostileArchitecture : CardRules {
        public override void OnInstantiate() {
            // Reacts to each trash of another card. The helper below narrows this to the first
            // Runner trash of an installed Corp card in the turn, and that trash deals 2 meat
            // damage.
            AddTriggeredAbility(EventTrigger.OnOtherTrashed)
                .TriggerCondition(HostileArchitectureTriggerCondition)
                .Instruction_Damage(2, DamageType.Meat, true);
        }

        // The runner trashed an installed card and no runner trash of an installed card is in this turn's history
        bool HostileArchitectureTriggerCondition(AbilityInvocationData data) {
            // Card was trashed from install
            if (data.TriggerParameters.OriginalCard.Zone != CardInstanceZoneType.CorpInstalled) return false;

            // Card was not trashed by the runner
            if (!data.TriggerParameters.IsTrashBySide(PlayerSide.Runner)) return false;

            // No installed card was trashed by the runner earlier in the turn history
            return !data.GameState.TurnHistory.Any<TrashRecord>(
                r => r.TrashedCard.LastZone == CardInstanceZoneType.CorpInstalled && 
                    r.AbilityActivationSource?.Controller == PlayerSide.Runner
            );
        }
    }

    public class MoonPool : CardRules {
        public override void OnInstantiate() {
            // The cost removes this card from the game. Group 0 holds up to two HQ cards to trash,
            // and group 1 holds up to two face-down Archives cards, which are revealed, moved to
            // R&D and shuffled in. For then takes the count of agendas among the group 1 cards.
            // The targeting step after it sets its group index to TargetGroups.Count, so each pass
            // opens a fresh group.
            AddPaidAbility(Costs.REMOVE_THIS_FROM_GAME)
                .Instruction()
                .Targets(data => new TargetDefinition
                    {
                        GroupIndex = 0,
                        ChoosingPlayer = PlayerSide.Corporation,
                        Min = 0,
                        Max = 2,
                        ValidTargets = data.GameState.HQ.Hand
                    })
                .Effects(data => new TrashEffect(data.GetTargetList(0, 0), true))
                .Instruction()
                .Targets(data => new TargetDefinition
                {
                    GroupIndex = 1,
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 0,
                    Max = 2,
                    ValidTargets = data.GameState.Archives.Discard.Where(
                        card => card.CardState == CardState.FaceDown).ToList()
                })
                .Effects(data => new RulesEffect[]
                {
                    new RevealEffect(PlayerSide.Corporation, data.GetTargetList(1, 0)),
                    new MoveCardsEffect(data.GetTargetList(1, 0), CardInstanceZoneType.RnD, false),
                    new ShuffleEffect(CardInstanceZoneType.RnD)
                })
                .Instruction()
                .For(data => data.GetTargetList(1, 0).Count(card => card.Info.Type == CardType.Agenda))
                .Instruction()
                .Targets(data => new TargetDefinition
                    {
                        GroupIndex = data.TargetGroups.Count,
                        ChoosingPlayer = PlayerSide.Corporation,
                        Min = 0,
                        Max = 1,
                        ValidTargets = data.GameState.GetInstalledCorpCards()
                    }
                ).Effects(data =>
                {
                    // Count - 1 reads the group that the targeting step just created. For example,
                    // with groups 0 and 1 already present, the first pass adds group 2 and reads
                    // index 2.
                    CardInstance target = data.GetTargetOrNull(data.TargetGroups.Count - 1, 0);
                    // Min is 0, so the Corp may pick nothing. In that case the step returns null
                    // instead of an effect; otherwise it places one advancement counter from no
                    // source card.
                    return target != null ? new MoveCounterEffect(1, CounterType.Advancement, null, target) : null;
                });
        }
    }

    public class NightmareArchive : CardRules {
        public override void OnInstantiate() {
            // The card is revealed while it is being accessed.
            StaticAbility_RevealWhileAccessed();

            // The Runner must pick one of two options. Choice 0 routes to "MinusPoint", which puts
            // the card in the Runner score pile and then jumps to "end"; without that jump it
            // would fall through into the core damage branch. Choice 1 deals 1 core damage and
            // removes the card from the game.
            AddTriggeredAbility(
                EventTrigger.OnAccessed
            ).Instruction().Choice(
                data => new SelectSimpleOptionRequest
                {
                    DecidingPlayer = PlayerSide.Runner,
                    Minimum = 1,
                    Maximum = 1,
                    Options = new List<string> {"Take as -1 point", "Take core damage"},
                    EnabledOptions = new List<bool> {true, true}
                }
            ).Goto(
                data => data.GetSimpleOptionChoice() == 0 ? "MinusPoint" : "CoreDamage"
            ).Instruction().Label("MinusPoint").Effects(
                data => new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.RunnerScorePile, false)
            ).Goto(
                _ => "end"
            ).Instruction().Label("CoreDamage").Effects(data => new RulesEffect[]
            {
                new DamageEffect(1, DamageType.Core), MoveCardsEffect.CreateRemoveFromGame(data.SourceCard)
            });

            // In the Runner's score area the card is worth -1 point, which is what the
            // "MinusPoint" branch relies on.
            AddStaticAbility_AlwaysActive(card => new WorthPointsInRunnerScoreAreaState(-1));
        }
    }

    public class ReaperFunction : CardRules {
        public override void OnInstantiate() {
            // At the start of the Corp's turn, the Corp may trash this card to deal 2 meat damage.
            ConfirmNoRezBeforeStartOfTurn = true;
            AddTriggeredAbility(
                EventTrigger.OnCorpTurnBegin
            ).Optional().Instruction_NestedCost(
                data => Costs.TRASH
            ).IfPaid().Instruction_Damage(2, DamageType.Meat, true);
        }
    }

    public class RefugeCampaign : CardRules {
        public override void OnInstantiate() {
            ConfirmNoRezBeforeStartOfTurn = true;
            // Gains 2 credits for the Corp at each Corp turn start, during the GainCredits
            // auto-trigger step.
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).AutoTrigger(AutoTriggerStep.GainCredits)
                .Instruction().Effects(_ => new GainCreditsEffect(PlayerSide.Corporation, 2));
        }
    }

    public class SuperdeepBorehole : CardRules {
        public override void OnInstantiate() {
            // On rez the card is loaded with 6 bad publicity counters.
            LoadCounters(EventTrigger.OnRez, 6, CounterType.BadPublicity);
            // The Corp wins once the bad publicity counters run out.
            WhenCountersEmpty(CounterType.BadPublicity).Instruction().Effects(
                data => new WinGameEffect(PlayerSide.Corporation)
            );
            // Each Corp turn start moves one counter from this card to the Corporation. Starting
            // from 6, the sixth such move empties the card and triggers the win above.
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).Instruction().Effects(
                data => new MoveCounterEffect(1, CounterType.BadPublicity, data.SourceCard, PlayerSide.Corporation)
            );
        }
    }

    public class SvyatogorExcavator : CardRules {
        public override void OnInstantiate() {
            // The optional prompt is offered only if some other installed card exists. This
            // matches the cost filter, which never lets the card trash itself. Paying the cost
            // gains the Corp 3 credits.
            AddTriggeredAbility(
                EventTrigger.OnCorpTurnBegin
            ).Optional().AbilityCondition(
                data => data.GameState.GetInstalledCorpCards().Any(card => card != data.SourceCard)
            ).Instruction_NestedEffectCost(
                Costs.EffectCost.Trash(1, ecc => ecc.GameState.GetInstalledCorpCards().FindAll(
                    ci => ci != ecc.SourceCard), "Trash 1 of your other installed cards")
            ).IfPaid().Instruction().Effects(
                data => new GainCreditsEffect(PlayerSide.Corporation, 3)
            );
        }
    }
}
