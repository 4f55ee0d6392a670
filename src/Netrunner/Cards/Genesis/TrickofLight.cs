/*
 * Defines several card rule classes, each of which wires its behaviour in OnInstantiate by
 * chaining triggers or costs, conditions, targets and effects. Effects are built from the current
 * invocation data when the ability resolves. DeepThought, NerveAgent and Pheromones gain virus
 * counters from successful runs, and Imp gains them on install; later abilities read those
 * counters to size or enable themselves. DeepThought builds one ability apart from the card and
 * attaches it through a static grant whose predicate checks the card's counters.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Genesis
{
    public class TrickofLight : CardRules
    {
        public override void OnInstantiate()
        {
            // A play ability with two targets that moves 2 advancement tokens from the second
            // chosen card to the first.
            AddPlayAbility()
                .Instruction()

                .Targets(
                    (data, previousTargets) =>
                    {
                        // The first target can be any advanceable card and becomes the receiver,
                        // read as GetTarget(0).
                        return new TargetDefinition
                        {
                            ChoosingPlayer = PlayerSide.Corporation,
                            Min = 1,
                            Max = 1,
                            ValidTargets = data.GameState.GetAdvanceableCards()
                        };
                    },
                    (data, previousTargets) =>
                    {
                        // The second target, read as GetTarget(1), is the source. It must be
                        // installed, carry advancement tokens, and differ from the first pick; for
                        // example, if card A was picked first, A is left out here even if it has
                        // tokens.
                        return new TargetDefinition
                        {
                            ChoosingPlayer = PlayerSide.Corporation,
                            Min = 1,
                            Max = 1,
                            ValidTargets =
                                data.GameState.GetInstalledCards()
                                    .Where(ci => ci.AdvancementTokens > 0)
                                    .Where(ci => !previousTargets.Contains(
                                        ci))
                                    .ToList()
                        };
                    }
                )
                .Effects(data => new MoveCounterEffect(amount: 2,
                    type: CounterType.Advancement,
                    source: data.GetTarget(1),
                    destinationCard: data.GetTarget(0))
                );
        }
    }

    public class Crescentus : CardRules
    {
        public override void OnInstantiate()
        {
            // Trashing the card derezzes the ice currently being encountered. It is allowed only
            // when every subroutine of that encounter is broken.
            AddPaidAbility(Costs.TRASH)
                .Description("Derez 1 piece of ice you fully broke during this encounter.")
                .AbilityCondition(
                    data => data.GameState.AllSubroutinesBroken()
                )
                .Instruction()
                .Effects(
                    data => new DerezEffect(data.GameState.EncounteredIce)
                );
        }
    }

    public class DeepThought : CardRules
    {
        public override void OnInstantiate()
        {
            // Each successful run on R&D adds one virus counter.
            AddTriggeredAbility(
                EventTrigger.OnSuccessfulRun
            )
                .TriggerCondition(
                    data => data.GameState.CurrentServer is RnD
                )
                .Instruction()
                .Effects(
                    data => new PlaceVirusCounterEffect(1)
                );

            // An optional look at the top card of R&D for the Runner at the start of each Runner
            // turn. It runs only once the grant below attaches it.
            var lookupTopCardAbility = CreateIndependentTriggeredAbility(
                    EventTrigger.OnRunnerTurnBegin
                )
                .AutoTrigger(AutoTriggerStep.Information)
                .AssumeTrigger()
                .Instruction()
                .Optional()
                .Effects(
                    data => new LookAtCardEffect(
                        data.GameState.RnDTop(1),
                        PlayerSide.Runner,
                        true
                    )
                );

            // Granted only to this card, and only at 3 or more virus counters; for example, after
            // the third successful R&D run, the look is offered at later turn starts.
            AddStaticAbility(
                card => new GrantAbilityRulesState(
                    lookupTopCardAbility,
                    card,
                    pd => pd.Target == pd.Candidate &&
                          pd.CardSource.VirusCounters >= 3
                )
            );
        }
    }

    public class Disrupter : CardRules
    {
        public override void OnInstantiate()
        {
            // An interrupt paid by trashing the card, offered only when the pending effects
            // include a trace. It sets that trace's base strength to 0.
            AddPaidInterruptAbility(Costs.TRASH)
                .Description("Reduce the base trace strength of a trace to 0.")
                .RelevanceCondition(
                    (data, effects) => effects.Any(e => e is TraceEffect)
                )
                .Instruction()
                .Effects(
                    data => new ReduceTraceStrengthTo0Effect()
                );
        }
    }

    public class Imp : CardRules
    {
        public override void OnInstantiate()
        {
            // Starts with 2 virus counters, which is enough for two uses.
            AddTriggeredAbility(EventTrigger.OnInstall)
                .Instruction()
                .Effects(data => new PlaceVirusCounterEffect(2));
            // Each use spends 1 virus counter, is limited to once per turn, and can be used only
            // during an access.
            Ability trashAccessedAbility = CardDefinitionUtilities.OncePerTurn(
                    AddPaidAbility(
                        new Costs {VirusCounters = 1}
                    )
                    .Description(
                        "Trash the card you are accessing. Use this ability only once per turn."
                    )
                    .Access()
                )
                .Instruction();

            // Trashes the card currently being accessed.
            trashAccessedAbility.Effects(
                data => new TrashEffect(data.GameState.AccessedCard, false)
            );
        }
    }

    public class NerveAgent : CardRules
    {
        public override void OnInstantiate()
        {
            // Each successful run on HQ adds one virus counter.
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(
                AddTriggeredAbility(
                        EventTrigger.OnSuccessfulRun
                    )
                    .TriggerCondition(
                        data => data.GameState.CurrentServer is HQ
                    ),
                CounterType.Virus,
                1
            );

            // Requires at least 2 counters, because the choice ranges from 0 to counters minus 1.
            // For example, 4 counters allow 0 to 3 extra HQ accesses, and the chosen number
            // becomes an access modifier against HQ that lasts for the run.
            AddTriggeredAbility(EventTrigger.OnBreach)
                .TriggerCondition(
                    data => data.GameState.CurrentServer is HQ
                )
                .TriggerCondition(
                    data => data.GameState.GetHostedVirusCounters(
                                data.SourceCard
                            ) >
                            1
                )
                .Instruction()
                .Choice(
                    "AdditionalAccesses",
                    data => new NumericDecisionRequest
                    {
                        Minimum = 0,
                        Maximum = data.GameState.GetHostedVirusCounters(
                                       data.SourceCard
                                   ) -
                                  1,
                        DecidingPlayer = PlayerSide.Runner,
                    }
                )
                .Effects(
                    data =>
                        new StateCreationEffect(
                            ModifyAccessAmountState.AgainstHQ(
                                data.GetTypedDecision<NumericDecisionResponse>(
                                    "AdditionalAccesses"
                                )
                                    .Value
                            ),
                            RulesScope.Run
                        ));
        }
    }

    public class Pheromones : CardRules
    {
        public override void OnInstantiate()
        {
            // Each successful run on HQ adds one virus counter.
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(
                AddTriggeredAbility(
                        EventTrigger.OnSuccessfulRun
                    )
                    .TriggerCondition(
                        data => data.GameState.CurrentServer is HQ
                    ),
                CounterType.Virus,
                1
            );
            // Hosted credits can pay only while a run is in progress and the current server is HQ.
            AddStaticAbility(
                card =>
                    new HostedCreditsCanPayForExpenditureState_TypeOnly(
                        pData =>
                            pData.CardSource.GameState.RunState !=
                            RunState.None &&
                            pData.CardSource.GameState.CurrentServer ==
                            pData.CardSource.GameState.HQ
                    )
            );
        }

        /// <summary>
        /// The recurring-credit cap follows the virus counters; for example, 4 counters allow 4
        /// recurring credits.
        /// </summary>
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return cardInstance.GameState.GetHostedVirusCounters(cardInstance);
        }
    }

    public class Snitch : CardRules
    {
        public override void OnInstantiate()
        {
            // At most once per run, the Runner may expose an approached card that is not rezzed,
            // then choose to jack out or continue. Jack out is disabled when CanJackOut is false,
            // and continuing is always enabled. Index 0 adds a JackoutEffect; any other pick adds
            // nothing.
            CardDefinitionUtilities.OncePerRun(
                    AddTriggeredAbility(EventTrigger.OnOtherApproached)
                        .Optional()
                )
                .TriggerCondition(
                    data => !data.TriggerParameters.SubjectCard.IsRezzed
                )
                .Instruction()
                .Effects(
                    data => new ExposeEffect(data.TriggerParameters.SubjectCard)
                )
                .Instruction()
                .Choice(
                    "SnitchChoice",
                    data => new SelectSimpleOptionRequest
                    {
                        DecidingPlayer = PlayerSide.Runner,
                        Minimum = 1,
                        Maximum = 1,
                        Options = new List<string> {"Jack out", "Continue the run"},
                        EnabledOptions = new List<bool>
                        {
                            data.GameState.CanJackOut(),
                            true
                        }
                    })
                .Effects(
                    data => (data.DecisionResponses["SnitchChoice"] as SelectSimpleOptionResponse)
                            .ChosenIndices[0] == 0
                        ? new RulesEffect[] {new JackoutEffect()}
                        : new RulesEffect[0]
                );
        }
    }
}
