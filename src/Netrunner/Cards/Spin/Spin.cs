/*
 * Defines the rules for a set of card-game cards as CardRules subclasses. Most override
 * OnInstantiate to register abilities through a fluent builder: each Instruction() starts a step,
 * and the calls after it attach conditions, choices, targets and effects to that step. Label and
 * Goto let one ability branch or loop between its steps. Store and Retrieve carry values from one
 * step of an invocation to a later one. Trace cards pass a generator method that builds a one-shot
 * delayed trigger to resolve the trace result, while one card overrides DoPregameSetup instead of
 * adding abilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    /// <summary>
    /// Registers two subroutines in order: first the R&amp;D look-and-move, then 1 net damage. Both
    /// steps of the first check separately that R&amp;D is not empty, so an empty deck skips the
    /// look and the choice.
    /// </summary>
    public class Yagura : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("Look at the top card of R&D." +
                                " You may add that card to the bottom of R&D.")
                .Instruction()
                .InstructionCondition(data => data.GameState.RnD.Deck.Count > 0)
                .Effects(data => new LookAtCardEffect(data.GameState.RnDTop(1), PlayerSide.Corporation))
                .Instruction()
                .InstructionCondition(data => data.GameState.RnD.Deck.Count > 0)
                .Choice("YaguraChoice", data => new SelectSimpleOptionRequest
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    Minimum = 1,
                    Maximum = 1,
                    Options = new List<string> { "Put on Bottom", "Leave on top" },
                    EnabledOptions = new List<bool> { true, true }
                })
                .Effects(data =>
                {
                    // Minimum and Maximum are both 1, so exactly one index comes back. Index 0 is
                    // "Put on Bottom"; index 1 ("Leave on top") returns null, so no effect
                    // resolves.
                    if (data.GetTypedDecision<SelectSimpleOptionResponse>("YaguraChoice").ChosenIndices[0] != 0)
                    {
                        return null;
                    }
                    // Deck[0] is read when this step resolves. It is the card shown in the
                    // previous step as long as nothing changed the top of R&D in between.
                    return new MoveCardsEffect(data.GameState.RnD.Deck[0], CardInstanceZoneType.RnD, false);
                });
            Subroutine_Damage(1, DamageType.Net, true);

        }
    }

    /// <summary>
    /// The static modifier adds 1 to the cost of an ice card only while this turn's history holds
    /// no RezRecord for ice; once any ice has been rezzed this turn, the modifier is 0.
    /// </summary>
    public class ReinaRojaFreedomFighter : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new ModifyCardCostState(pData =>
                 (pData.CardToModify.IsIce && pData.GameState.TurnHistory.None<RezRecord>(r => r.RezzedCard.IsIce)) ? 1 : 0));
        }
    }

    public class GRNDLPowerUnleashed : CardRules
    {
        public override void DoPregameSetup(CardInstance card)
        {
            // Assigns rather than adds, so the Corporation starts with exactly 10 credits and 1
            // bad publicity whatever was set before.
            card.GameState.CorpCredits = 10;
            card.GameState.BadPublicity = 1;
        }
    }

    public class AcceleratedDiagnostics : CardRules
    {
        public override void OnInstantiate()
        {
            // Captures the top three cards, lets the Corporation play operations among them in a
            // loop until it passes, then trashes whichever of the captured cards are still in R&D.
            AddPlayAbility().
                Instruction().OnBegin(data =>
                {
                    // Storing the list before any card is played pins the set of cards. Later
                    // steps filter this stored list instead of re-reading the top of R&D, which
                    // changes once a card leaves.
                    data.Store("revealed_cards", data.GameState.RnDTop(3));
                }).
                Effects(data => new LookAtCardEffect(data.GameState.RnDTop(3), PlayerSide.Corporation)).

                Instruction().
                Label("rtas").
                ResolutionTimeActions(AcceleratedDiagnosticsRTA).
                OnRta((data, aa) => 
                {
                    // Only a pass ends the loop. Playing an operation sets done to false, so the
                    // Goto below returns to "rtas" and offers the cards that are left.
                    data.Store("done", aa.Type == PlayerActionType.PassPriority);
                    data.Store("card_to_play", aa.Card1);
                }).
                Goto(data => data.Retrieve<bool>("done") ? "trash_remainder" : "rtas").

                Instruction().
                Label("trash_remainder").
                Effects(data =>
                {
                    // Played operations have left R&D, so the zone filter keeps them out. Only the
                    // unplayed captured cards are trashed.
                    return data.Retrieve<List<CardInstance>>("revealed_cards").
                                        Where(a => a.Zone == CardInstanceZoneType.RnD).
                                        Select(a => new TrashEffect(a)).ToArray();
                });

            // Offers each stored operation still in R&D, with additional costs ignored. A pass
            // option is always appended last, so the list is never empty and the loop can always
            // end.
            AvailableAction[] AcceleratedDiagnosticsRTA(AbilityInvocationData data)
            {
                return data.Retrieve<List<CardInstance>>("revealed_cards").
                    Where(a => a.Info.Type == CardType.Operation && a.Zone == CardInstanceZoneType.RnD).
                    Select(ci => new AvailableAction { Type = PlayerActionType.PlayEventOrOp, Card1 = ci, IgnoreAdditionalCosts = true }).
                    Append(new AvailableAction { Type = PlayerActionType.PassPriority })
                    .ToArray();
            }
        }



    }

    public class BlueLevelClearance : CardRules
    {
        public override void OnInstantiate()
        {
            // Registers the doubled additional cost before the play ability. The single effect
            // array below then grants 5 credits and draws 2 cards in one step.
            AdditionalCost_Double();

            AddPlayAbility().
                Instruction().
                Effects(data => new RulesEffect[]
                {
                    new GainCreditsEffect(PlayerSide.Corporation, 5),
                    new DrawCardsEffect(PlayerSide.Corporation, 2)
                });
        }
    }

    public class CelebrityGift : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // The Corporation picks between 1 and min(HQ size, 5) cards to reveal. The second step
            // reads the same target list and pays 2 credits per card, so revealing 3 cards gains 6
            // credits.
            AddPlayAbility().
                Instruction().
                Targets(data => new TargetDefinition
                {
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 1,
                    Max = Math.Min(data.GameState.HQ.Hand.Count, 5),
                    ValidTargets = data.GameState.HQ.Hand
                }).
                Effects(data =>
                {
                    return new RevealEffect(PlayerSide.Corporation, data.GetTargetList());
                }).
                Instruction().
                Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2 * data.GetTargetList().Count));
        }
    }

    public class CorporateShuffle : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // Shuffling and drawing are separate steps, so the 5 cards are drawn only after the
            // whole of HQ has gone into R&D.
            AddPlayAbility().
                Instruction().
                Effects(data => new ShuffleCardsIntoZoneEffect(data.GameState.HQ.Hand, CardInstanceZoneType.RnD)).
                Instruction().
                Effects(data => new DrawCardsEffect(PlayerSide.Corporation, 5));
        }
    }

    public class CyberdexTrial : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().
              Instruction().
              Effects(data => new PurgeVirusCountersEffect());
        }
    }

    public class HellionAlphaTest : CardRules
    {
        public override void OnInstantiate()
        {
            // Playable only if the previous turn's history records the install of a Resource.
            AddPlayCondition(data => data.GameState.LastTurnHistory.Any<InstallRecord>(ir => ir.InstalledCard.Info.Type == CardType.Resource));

            AddPlayAbility().
                Instruction().
                Effects(data => new TraceEffect(2, data, GenerateHellionTraceTrigger));
        }

        /// <summary>
        /// Builds a trigger that fires once on the trace result. The comparison is strict, so a tie
        /// goes to "bad_pub". A win lets the Corporation pick one installed Resource from the rig
        /// to put in the stack, and the Goto to "end" then skips the bad publicity step.
        /// </summary>
        private Ability GenerateHellionTraceTrigger()
        {
            return CardDefinitionUtilities.Targets_CorpPicksOneOf(CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).
                Instruction().
                Goto(data => (data.TriggerParameters.CorpTraceStrength > data.TriggerParameters.RunnerTraceStrength) ? "resource_to_stack" : "bad_pub").

                Instruction().
                Label("resource_to_stack"),
                data => data.GameState.Rig.Where(card => card.Info.Type == CardType.Resource).ToList()).
                Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Stack, true)).
                Goto(data => "end").

                Instruction().
                Label("bad_pub").
                Effects(data => new BadPublicityEffect(1));
        }
    }
    
    public class Interns : CardRules
    {
        public override void OnInstantiate()
        {
            // Lists every card in Archives that the Corporation can install, with install costs
            // ignored, plus a pass option so the Corporation can decline.
            AvailableAction[] InternsRTA(AbilityInvocationData data)
            {
                return data.GameState.Archives.Discard.Where(ci => { return ci.CorpInstallable; }).
                    Select(ci => new AvailableAction { Type = PlayerActionType.InstallCorp, Card1 = ci, IgnoreInstallCosts = true }).
                    Append(new AvailableAction { Type = PlayerActionType.PassPriority })
                    .ToArray();
            }
            AdditionalCost_Double();
            AddPlayAbility().
                Instruction().
                ResolutionTimeActions(InternsRTA);
        }
    }

    public class InvasionofPrivacy : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            AddPlayAbility().
                Instruction().
                Effects(data => new TraceEffect(2, data, GenerateInvasionOfPrivacyTraceTrigger));
        }

        private Ability GenerateInvasionOfPrivacyTraceTrigger()
        {
            // Same win/tie split as the other trace cards. On a win, the Corporation may trash up
            // to the strength difference in Resources and Events from the grip; for example, a
            // trace of 4 against a link of 1 allows up to 3 cards.
            return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).
                Instruction().
                Goto(data => (data.TriggerParameters.CorpTraceStrength > data.TriggerParameters.RunnerTraceStrength) ? "trash_cards" : "bad_pub").

                Instruction().
                Label("trash_cards").
                Targets(data => new TargetDefinition
                {
                    ChoosingPlayer = PlayerSide.Corporation,
                    ValidTargets = data.GameState.GetGripForRevealOrTrash().Where(card => (card.Info.Type == CardType.Resource) || (card.Info.Type == CardType.Event)).ToList(),
                    Min = 0,
                    Max = data.TriggerParameters.CorpTraceStrength - data.TriggerParameters.RunnerTraceStrength
                }).
                Effects(data =>
                {
                    // Min is 0, so choosing nothing is allowed; returning null then resolves no
                    // trash effect.
                    if (data.GetTargetList().Count <= 0)
                    {
                        return null;
                    }
                    return new TrashEffect(data.GetTargetList(), true);
                }).
                Goto(data => "end").

                Instruction().
                Label("bad_pub").
                Effects(data => new BadPublicityEffect(1));
        }
    }

    public class PowerShutdown : CardRules
    {
        public override void OnInstantiate()
        {
            // Requires a run in the previous turn's history.
            AddPlayCondition(data => data.GameState.LastTurnHistory.Run());
            // The second condition keeps the card playable even with an empty R&D: if the
            // Corporation must choose 0, the Runner still needs a program or hardware costing 0 or
            // less to pick.
            AddPlayCondition(data => data.GameState.RnD.Deck.Any() || data.GameState.Rig.Any(c => c.IsProgramOrHardware && !(c.Info.Cost > 0)));

            // The Corporation chooses X from 0 to the size of R&D and trashes the top X cards. The
            // Runner then picks one installed program or hardware with cost at most X to trash;
            // for example, X=3 allows a card costing 3.
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(

                AddPlayAbility().
                Instruction().
                Choice(data => new NumericDecisionRequest
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    Minimum = 0,
                    Maximum = data.GameState.RnD.Deck.Count
                }).
                Effects(data =>
                {
                    // Choosing 0 trashes nothing from R&D, but the Runner's pick still follows,
                    // limited to cards of cost 0 or less.
                    if (data.GetNumericChoice() <= 0)
                    {
                        return null;
                    }
                    return new TrashEffect(data.GameState.RnDTop(data.GetNumericChoice()), PlayerSide.Corporation);
                }).
                Instruction(),
                data => data.GameState.Rig.Where(ci => ci.IsProgramOrHardware && !(ci.Info.Cost > data.GetNumericChoice()))).
                Effects(data => new TrashEffect(data.GetTarget()));
        }
    }

    public class PunitiveCounterstrike : CardRules
    {
        public override void OnInstantiate()
        {
            // Trace 5. The meat damage equals the summed agenda points of agendas stolen last
            // turn, so stolen agendas worth 2 and 3 deal 5; with no steals, the damage is 0.
            CardDefinitionUtilities.Instruction_Trace(AddPlayAbility(), 5, 
                data => new DamageEffect(data.GameState.LastTurnHistory.OfType<AgendaStolenRecord>().Sum(asr => asr.OriginalCard.Info.AgendaPoints), DamageType.Meat));
        }
    }

    public class ReclamationOrder : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // The Corporation names a card, but not this card's own name. Both FindAll calls run
            // while the effect array is built, before either effect resolves, so the reveal and
            // the move use the same set of Archives cards.
            AddPlayAbility().
                Instruction().
                Choice("ReclamationOrderChoice", data => new SelectCardNameRequest
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    ProhibitedCardNames = new List<string> { "Reclamation Order" }
                }).
                Effects(data => new RulesEffect[]
                {
                    new RevealEffect(PlayerSide.Corporation, data.GameState.Archives.Discard.FindAll(ci => ci.Info.Title == (data.DecisionResponses["ReclamationOrderChoice"] as SelectCardNameResponse).Name)),
                    new MoveCardsEffect(data.GameState.Archives.Discard.FindAll(ci => ci.Info.Title == (data.DecisionResponses["ReclamationOrderChoice"] as SelectCardNameResponse).Name), CardInstanceZoneType.HQ)
                });
        }
    }

    public class RestoringFace : CardRules
    {
        public override void OnInstantiate()
        {
            // Candidates are installed Corporation cards whose final subtypes include Sysop,
            // Executive or Clone. The chosen card is revealed and trashed, and a following step
            // removes 2 bad publicity.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(
                AddPlayAbility().
                    Instruction(),
                data => data.GameState.GetInstalledCorpCards().FindAll(ci => ci.GetFinalSubtypes().Contains(Subtype.Sysop) ||
                                                                             ci.GetFinalSubtypes().Contains(Subtype.Executive) ||
                                                                             ci.GetFinalSubtypes().Contains(Subtype.Clone))).
                Effects(data => new RulesEffect[]
                {
                    new RevealEffect(PlayerSide.Corporation, data.GetTarget()),
                    new TrashEffect(data.GetTarget())
                }).
                Instruction().
                Effects(data => new LoseBadPublicityEffect(2));
        }

    }
    public class Restructure : CardRules
    {
        public override void OnInstantiate()
        {
            // A flat gain of 15 credits, with no condition or extra cost.
            AddPlayAbility().
                Instruction().
                Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 15));
        }

    }
    public class ShipmentfromSanSan : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // Places 2 advancement counters on one card chosen from GetAdvanceableCards.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(
                AddPlayAbility().
                    Instruction(),
                data => data.GameState.GetAdvanceableCards()).
                Effects(data => new MoveCounterEffect(2, CounterType.Advancement, null, data.GetTarget()));
        }

    }
    public class SubliminalMessaging : CardRules
    {
        public override void OnInstantiate()
        {
            // Always gains 1 credit. The extra click depends on exactly one Subliminal Messaging
            // record in this turn's history, so a second copy played in the same turn sees a count
            // of 2 and gains only the credit.
            AddPlayAbility().
                Instruction().
                Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 1)).
                Instruction().
                    InstructionCondition(data => data.GameState.TurnHistory.CountWhere<EventOpRecord>(eor => eor.EventOpCardInfo.Title == "Subliminal Messaging") == 1).
                    Effects(data => new GainClicksEffect(PlayerSide.Corporation, 1));

            // Active only while the card sits in Archives. At the start of the Corporation's turn,
            // if the previous turn had no run, the Corporation may reveal the card and return it
            // to HQ.
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).
                ActiveInZone(CardInstanceZoneType.Archives).
                AbilityCondition(data => data.SourceCard.Zone == CardInstanceZoneType.Archives && data.GameState.LastTurnHistory.Run() == false).
                Instruction().
                    Optional().
                    Effects(data => new RulesEffect[]
                    {
                        new RevealEffect(PlayerSide.Corporation, data.SourceCard),
                        new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.HQ)
                    });

        }
    }

    public class SweepsWeek : CardRules
    {
        public override void OnInstantiate()
        {
            // Credits equal GripCountForRevealOrTrash at the moment the effect is built.
            AddPlayAbility().
                Instruction().
                Effects(data => new GainCreditsEffect(PlayerSide.Corporation, data.GameState.GripCountForRevealOrTrash));
        }

    }
	public class WitnessTampering: CardRules
    {
        public override void OnInstantiate()
        {
            // The doubled additional cost is registered before the play ability, which removes 2
            // bad publicity.
            AdditionalCost_Double();

            AddPlayAbility().
                Instruction().
                Effects(data => new LoseBadPublicityEffect(2));
        }
	}

    public class ExpertScheduleAnalyzer : CardRules
    {
        public override void OnInstantiate()
        {
            // A one-click paid ability that runs HQ. The linked trigger fires on a successful run
            // only while the current server is HQ, and it registers the breach replacement built
            // by the generator below.
            CardDefinitionUtilities.Instruction_RunHQ(AddPaidAbility(Costs.ONE_CLICK).
                    Description("Run HQ. If successful, instead of accessing cards, you may reveal all cards in HQ.")).
                LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun).
                TriggerCondition(data => data.GameState.CurrentServer is HQ).

                Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }

        /// <summary>
        /// The replacement is optional. If it is taken, all cards in HQ are revealed to the Runner
        /// in place of the normal breach.
        /// </summary>
        private Ability BreachReplacementGenerator()
        {
            return CreateBreachReplacementTrigger().
                Optional().
                Instruction().
                Effects(dtData => new RevealEffect(PlayerSide.Runner, dtData.GameState.HQ.Hand));
        }
    }
}
