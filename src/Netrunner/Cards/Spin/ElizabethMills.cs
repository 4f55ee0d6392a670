/*
 * Rule definitions for a series of cards, each overriding OnInstantiate to register abilities with
 * the CardRules builder. Registered abilities include event triggers, click or self-trash paid
 * abilities, play abilities for events and static abilities that return state objects. Each
 * ability is a chain of Instruction steps that can supply targets, choices, resolution-time
 * actions and effects. Later steps read what earlier ones left in the invocation data, such as
 * targets, decision responses and stored values, so the order of steps in a chain matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using SelectSimpleOptionRequest = Netrunner.Protocol.SelectSimpleOptionRequest;

namespace Netrunner.Cards.Spin
{
    public class ElizabethMills : CardRules
    {
        public override void OnInstantiate()
        {
            // When the card is rezzed it removes 1 bad publicity.
            AddTriggeredAbility(EventTrigger.OnRez).Instruction().Effects(data =>
            {
                return new LoseBadPublicityEffect(1);
            });

            // The cost is a click plus trashing this card. The first instruction has the
            // Corporation pick one Rig card whose final subtypes include Location and trashes it.
            // A separate instruction then adds 1 bad publicity.
            AddPaidAbility(new Costs() { Clicks = 1, TrashThis = true})
                .Description("Trash 1 location. Take 1 bad publicity.")
                .Instruction().Targets_CorpPicksOneOf(data => data.GameState.Rig.Where(card => card.GetFinalSubtypes().Contains(Subtype.Location)))
                .Effects(data => new TrashEffect(data.GetTarget()))
                .Instruction().Effects(data => new BadPublicityEffect(1));
        }
    }

    public class GRNDLRefinery : CardRules
    {
        public override void OnInstantiate()
        {
            // Lets this card hold advancement tokens, which the paid ability below turns into
            // credits.
            StaticAbility_CanBeAdvanced();

            // The credit amount is read from the source card's token count when the effect is
            // built. For example, 3 tokens give 4 × 3 = 12 credits, and 0 tokens give 0.
            AddPaidAbility(new Costs() { Clicks = 1, TrashThis = true })
                .Description("Gain 4{credit} for each advancement token on GRNDL Refinery.")
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 4 * data.SourceCard.AdvancementTokens));
        }
    }

    public class IsabelMcGuire : CardRules
    {
        public override void OnInstantiate()
        {
            // The Corporation picks any one of its installed cards, and that card is moved to HQ.
            AddPaidAbility(Costs.ONE_CLICK)
                .Description("Add 1 of your installed cards to HQ.")
                .Instruction()
                .Targets_CorpPicksOneOf(data => data.GameState.GetInstalledCorpCards())
                .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.HQ, false));
        }
    }

    public class JacksonHoward : CardRules
    {
        public override void OnInstantiate()
        {
            // The first ability draws 2 cards for a click.
            AddPaidAbility(Costs.ONE_CLICK).Description("Draw 2 cards.").Instruction()
                .Effects(dat => new DrawCardsEffect(PlayerSide.Corporation, 2));

            // The second ability's cost removes this card from the game. The AbilityCondition
            // requires a non-empty Archives discard, so the Min = 1 target choice always has a
            // candidate. The move effect comes before the shuffle so the returned cards end up
            // mixed into R&D.
            AddPaidAbility(Costs.REMOVE_THIS_FROM_GAME)
                .Description("Shuffle up to 3 cards from Archives into R&D.")
                .AbilityCondition(data => data.GameState.Archives.Discard.Any())
                .Instruction()
                .Targets(data => new TargetDefinition() { ChoosingPlayer = PlayerSide.Corporation, Min = 1, Max = 3, ValidTargets = data.GameState.Archives.Discard.ToList() })
                .Effects(data => new RulesEffect[]
                {
                    new MoveCardsEffect(data.GetTargetList(), CardInstanceZoneType.RnD, false),
                    new ShuffleEffect(CardInstanceZoneType.RnD)
                });
        }
    }
    public class RexCampaign : CardRules
    {
        public override void OnInstantiate()
        {
            // Sets the base-class flag ConfirmNoRezBeforeStartOfTurn for this card.
            ConfirmNoRezBeforeStartOfTurn = true;
            // Places 3 power counters on the card when it is rezzed.
            LoadCounters(EventTrigger.OnRez, 3, CounterType.Power);

            // EnabledOptions lines up by index with Options. Index 0 (lose bad publicity) is
            // enabled only while bad publicity is above 0, and index 1 (credits) is always
            // enabled.
            WhenCountersEmpty(CounterType.Power).Instruction().Choice(data => new SelectSimpleOptionRequest()
            {
                DecidingPlayer = PlayerSide.Corporation,
                Minimum = 1,
                Maximum = 1,
                EnabledOptions = new List<bool>() { data.GameState.BadPublicity > 0, true},
                Options = new List<string>() { "Lose BP", "Gain 5{credit}" }
            }).Effects(data =>
            {
                List<RulesEffect> effs = new List<RulesEffect>();

                int choice = data.GetSimpleOptionChoice();

                // The card trashes itself whichever option was picked.
                effs.Add(new TrashEffect(data.SourceCard, false));

                // Any choice other than index 0 falls through to the 5-credit gain.
                if (choice == 0)
                {
                    effs.Add(new LoseBadPublicityEffect(1));
                }
                else
                {
                    effs.Add(new GainCreditsEffect(PlayerSide.Corporation, 5));
                }

                return effs.ToArray();
            });
            
            // At each Corporation turn start, one power counter leaves this card for no
            // destination. Starting from 3, the third turn start empties the card and fires the
            // WhenCountersEmpty choice above.
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).Instruction()
                .Effects(data => new MoveCounterEffect(1, CounterType.Power, data.SourceCard, null));
        }
    }

    public class Shock : CardRules
    {
        public override void OnInstantiate()
        {
            // The card stays revealed for as long as it is being accessed.
            StaticAbility_RevealWhileAccessed();

            // Each access deals 1 net damage.
            AddTriggeredAbility(EventTrigger.OnAccessed)
                .Instruction_Damage(1, DamageType.Net, true);
        }
    }

    public class Sundew : CardRules
    {
    }

    /// <summary>
    /// Garrote, Leviathan and Torch differ only in the arguments they pass to the shared
    /// icebreaking and pump helpers. Each targets one ice subtype, and its pump lasts for the
    /// encounter scope.
    /// </summary>
    class Garrote : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, Subtype.Sentry);
            StandardPumpAbility(1, 1, RulesScope.Encounter);
        }
    }

    class Leviathan : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(3, 3, Subtype.CodeGate);
            StandardPumpAbility(3, 5, RulesScope.Encounter);
        }
    }

    class Torch : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, Subtype.CodeGate);
            StandardPumpAbility(1, 1, RulesScope.Encounter);
        }
    }

    public class Blackmail : CardRules
    {
        public override void OnInstantiate()
        {
            // This card can only be played while total bad publicity is above 0.
            AddPlayCondition(data => data.GameState.GetTotalBadPublicity() > 0);

            AddPlayAbility().Instruction_RunAnyServer();

            // Rezzing ice is prohibited only while the top run structure was started by this
            // card's ability. Outside a run the null-conditional chain yields null, which does not
            // match this card, so no rez is blocked.
            AddStaticAbility(card => new ProhibitRezState(pData =>
            {
                return pData.CardToRez.Info.Type == CardType.ICE && pData.TimingEngine.GetTopRunStructureOrNull()?.AbilitySource?.Data.SourceCard == pData.CardSource;
            }));
        }
    }

    public class Eureka : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // The top card of the Stack is revealed first. The runner may then install it or pass,
            // and a pass is stored as "didnt_install". The Goto uses that flag to jump to the
            // trash step, otherwise to "done", so the top card is trashed only when the runner
            // declined to install.
            AddPlayAbility().Instruction()
                .Effects(data => new RevealEffect(PlayerSide.Runner, data.GameState.StackTop(1)))
                .Instruction()
                .ResolutionTimeActions(EurekaRTA)
                .OnRta((data, aa) => { data.Store("didnt_install", aa.Type == PlayerActionType.PassPriority); })
                .Goto(data => data.Retrieve<bool>("didnt_install") ? "trash_top_card" : "done")
                .Instruction()
                .Label("trash_top_card")
                .Effects(data => new TrashEffect(data.GameState.StackTop(1), true));

            // Offers an install at 10 credits less for each card in StackTop(1), plus a pass
            // option that is always added.
            AvailableAction[] EurekaRTA(AbilityInvocationData data)
            {
                return data.GameState.StackTop(1).Select(ci => new AvailableAction()
                {
                    Type = PlayerActionType.InstallRunner,
                    Card1 = ci,
                    CreditCostModifier = -10
                }).Append(new AvailableAction()
                {
                    Type = PlayerActionType.PassPriority
                }).ToArray();
            }
        }
    }

    public class ExecutiveWiretaps : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // Reveals the whole HQ hand to the Runner.
            AddPlayAbility().Instruction().Effects(data => new RevealEffect(PlayerSide.Runner, data.GameState.HQ.Hand));
        }
    }

    public class FrameJob : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // This cost can be paid only when the Runner's score pile holds a card. Exactly one
            // card is selected from it, and that agenda is forfeited.
            var script = new Costs.EffectCost()
            {
                CanBePaidFunc = effectCostData => effectCostData.GameState.RunnerScorePile.Count > 0,
                Min = 1,
                Max = 1,
                SelectionFunc = effectCostData => effectCostData.GameState.RunnerScorePile,
                EffectsFunc = (effectCostData, cards) => new List<RulesEffect>()
                {
                    MoveCardsEffect.CreateForfeitAgenda(cards[0])
                }
            };

            // The bad publicity is applied only on the IfPaid branch, so it follows only a paid
            // forfeit.
            AddPlayAbility().Instruction_NestedEffectCost(script).IfPaid().Instruction().Effects(data => new BadPublicityEffect(1));
        }
    }

    public class Hostage : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // Searches the Stack for one Connection card, then reveals it and adds it to the grip.
            // A later resolution step offers to install it.
            AddPlayAbility().Instruction_SearchDeckForOneCard((data, card) => card.GetFinalSubtypes().Contains(Subtype.Connection)).Instruction_RevealAndAddSearchedCardToHand()
                .Instruction().ResolutionTimeActions(HostageRTA);

            // Installing is offered only if the search found a card. NewVersion is used because
            // the card has moved to the grip since it was searched. SingleOrDefault throws if
            // SearchedCards ever holds more than one entry.
            AvailableAction[] HostageRTA(AbilityInvocationData data)
            {
                CardInstance card = data.SearchedCards.SingleOrDefault()?.NewVersion;
                if (card != null)
                {
                    return new[]
                    {
                        new AvailableAction() {Type = PlayerActionType.InstallRunner, Card1 = card},
                        new AvailableAction() {Type = PlayerActionType.PassPriority}
                    };
                }
                else
                {
                    // When nothing was found, no actions are offered.
                    return new AvailableAction[0];
                }
            }
        }
    }

    public class LawyerUp : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // Removes 2 tags and draws 3 cards as a single effect array.
            AddPlayAbility().Instruction().Effects(data => new RulesEffect[] {new RemoveTagEffect(2), new DrawCardsEffect(PlayerSide.Runner, 3)});
        }
    }

    public class Leverage : CardRules
    {
        public override void OnInstantiate()
        {
            // This card can only be played after a successful HQ run this turn.
            AddPlayCondition(data => data.GameState.TurnHistory.SuccessfulHQRun());

            // The Corporation is offered a cost of taking 2 bad publicity. Only on the IfNotPaid
            // branch does the damage-prevention state get created, lasting through the next Runner
            // turn.
            Ability ability = AddPlayAbility().Instruction_NestedEffectCost(
                PlayerSide.Corporation,
                new Costs.EffectCost
                {
                    EffectsFunc =
                        (effectCostData, cards) => new List<RulesEffect>
                        {
                            new BadPublicityEffect(2)
                        }
                }
            ).IfNotPaid().Instruction();

            ability.Effects(data => new StateCreationEffect(new LeverageState(), RulesScope.NextRunnerTurn));
        }

        public class LeverageState : StateEffect
        {
            /// <summary>
            /// Returns true for every damage type, so while the state lasts all damage is
            /// prevented.
            /// </summary>
            public override bool PreventAllDamage(DamageType type)
            {
                return true;
            }
        }
    }

    public class LuckyFind : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            AddPlayAbility().Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Runner, 9));
        }
    }

    public class PowerNap : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // The Runner gains 2 credits, then 1 more for each Double card in the Heap, counted
            // when the second effect is built. For example, 3 Double cards in the Heap give 2 + 3
            // = 5 credits.
            AddPlayAbility()
                .Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Runner, 2))
                .Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Runner, data.GameState.Heap.FindAll(ci => ci.GetFinalSubtypes().Contains(Subtype.Double)).Count));
        }
    }

    public class QueensGambit : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // The Runner targets an unrezzed card in the root of any remote server and chooses
            // 1–3. The choice is stored under "QueensGambitChoice" and read again by the later
            // instructions. Choosing 3 places 3 advancement counters from no source card onto the
            // target and gains 2 × 3 = 6 credits. The target is then made inaccessible for the
            // rest of the turn.
            AddPlayAbility().Instruction()
                .Targets_RunnerPicksOneOf(data => data.GameState.RemoteServers.SelectMany(s => s.Root.Where(ci => ci.CardState == CardState.Unrezzed)))
                .Choice("QueensGambitChoice", data => new NumericDecisionRequest() {DecidingPlayer = PlayerSide.Runner, Minimum = 1, Maximum = 3})
                .Effects(data => new MoveCounterEffect((data.DecisionResponses[ "QueensGambitChoice" ] as NumericDecisionResponse).Value, CounterType.Advancement, null, data.GetTarget()))
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 2 * (data.DecisionResponses["QueensGambitChoice"] as NumericDecisionResponse).Value))
                .Instruction()
                .Effects(data => new StateCreationEffect(new QueensGambitState(data.GetTarget()), RulesScope.Turn));
        }

        public class QueensGambitState : StateEffect
        {
            /// <summary>
            /// Owner is the card chosen as the target.
            /// </summary>
            public QueensGambitState(CardInstance owner)
            {
                Owner = owner;
            }

            /// <summary>
            /// Returns false only for the owner card, so every other card stays accessible.
            /// </summary>
            public override bool CanAccess(CardInstance context)
            {
                return Owner != context;
            }
        }
    }

    [NotImplemented]
    public class QuestCompleted : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.TurnHistory.SuccessfulHQRun() && data.GameState.TurnHistory.SuccessfulRnDRun() &&
                                     data.GameState.TurnHistory.SuccessfulArchivesRun());

            AddPlayAbility().Instruction()
                .Targets_RunnerPicksOneOf(data => data.GameState.Servers.SelectMany(s => s.GetInstalledCards()))
                .Effects(data => new RulesEffect[] { });
        }
    }

    public class Recon : CardRules
    {
        public override void OnInstantiate()
        {
            // Starts a run on any server the Runner chooses.
            AddPlayAbility().Instruction_RunAnyServer();

            // Fires only on the first encounter of a run this card started. Because it is
            // Optional, the Runner may decline to jack out.
            AddTriggeredAbility(EventTrigger.OnOtherEncountered).TriggerCondition_RunIsFromThisCard().TriggerCondition_FirstEncounterThisRun().Optional()
                .Instruction().Effects(dtData => new JackoutEffect());
        }
    }

    public class RunningInterference : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            AddPlayAbility().Instruction_RunAnyServer();

            // Applies an extra rez cost to each card, chosen by the method below.
            AddStaticAbility(card => new AddAdditionalCostState(PlusXIfIsIceAndRunIsFromThisCard));
        }

        /// <summary>
        /// Returns an extra rez cost equal to the card's modified base credit cost, only for ice
        /// during a run started by this card. For example, 4-credit ice then costs 4 + 4 = 8 to
        /// rez. It returns null in every other case.
        /// </summary>
        private AdditionalCost PlusXIfIsIceAndRunIsFromThisCard(AddAdditionalCostState.PredicateData pData)
        {
            bool isIce = pData.CardToModify.Info.Type == CardType.ICE;
            // With no run in progress the chain yields null, which never equals this card.
            bool isRunningFromThisCard = pData.TimingEngine.GetTopRunStructureOrNull()?.AbilitySource?.Data.SourceCard == pData.CardSource;
            int baseCost = pData.GameState.GetModifiedBaseCreditCostForCard(pData.CardToModify);

            AdditionalCost additionalCost = null;
            if (isIce && isRunningFromThisCard)
            {
                additionalCost = new AdditionalCost(
                    $"As an additional cost to rez this piece of ice, the corp must pay {baseCost}{Strings.CreditSymbol}.",
                    SpendingType.Rez,
                    Costs.FromCredits(baseCost));
            }

            return additionalCost;
        }
    }

    public class Singularity : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // Starts a run that must target a remote server.
            AddPlayAbility().Instruction_RunaRemote();

            // On a successful run against a RemoteServer, the normal breach is replaced by the
            // ability that the generator below produces.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(dtData => dtData.GameState.CurrentServer is RemoteServer)
                .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }

        /// <summary>
        /// Builds a new replacement ability each time it is called. That ability trashes every card
        /// in the current server's root.
        /// </summary>
        private Ability BreachReplacementGenerator()
        {
            return CreateBreachReplacementTrigger().Instruction().Effects(dtData => new TrashEffect(dtData.GameState.CurrentServer.Root,true));
        }
    }

    public class Blackguard : CardRules
    {
        public override void OnInstantiate()
        {
            // Grants 2 additional memory while this card is in play.
            AddStaticAbility(card => new MemoryModifierState(2));

            // When a card is exposed, the Corporation is offered exactly one action: rezzing that
            // exposed card. No pass option is included in the list.
            AddTriggeredAbility(EventTrigger.OnExposed).Instruction()
                .ResolutionTimeActions(PlayerSide.Corporation,
                    data => new AvailableAction[]
                    {
                        new AvailableAction(){Type = PlayerActionType.Rez, Card1=data.TriggerParameters.SubjectCard}
                    });
        }
    }

    public class Capstone : CardRules
    {
        public override void OnInstantiate()
        {
            // Usable only when the grip has at least one card to trash. The Runner picks between 1
            // card and the whole grip.
            AddPaidAbility(Costs.ONE_CLICK).Description("Trash any number of cards from your grip. For each trashed card of which you have another copy installed, draw 1 card.")
                .AbilityCondition(data=>data.GameState.GripCountForRevealOrTrash > 0)
                .Instruction().Targets(data =>
                {
                    return new TargetDefinition()
                    {
                        ChoosingPlayer = PlayerSide.Runner,
                        Min = 1,
                        Max = data.GameState.GripCountForRevealOrTrash,
                        ValidTargets = data.GameState.GetGripForRevealOrTrash()
                    };
                }).Effects(data =>
                {
                    // The draw count matches trashed cards to Rig cards by title, and it is
                    // computed when the effect array is built. For example, trashing two copies of
                    // one card while one copy is installed draws 2.
                    return new RulesEffect[]
                    {
                        new TrashEffect(data.GetTargetList(), false),
                        new DrawCardsEffect(PlayerSide.Runner,data.GetTargetList().Count(tc=> data.GameState.Rig.Any(rc=> rc.Info.Title == tc.Info.Title)))
                    };
                });
        }
    }

    public class CyberSolutionsMemChip : CardRules
    {
        public override void OnInstantiate()
        {
            // Grants 2 additional memory while this card is in play.
            AddStaticAbility(card => new MemoryModifierState(2));
        }
    }
}
