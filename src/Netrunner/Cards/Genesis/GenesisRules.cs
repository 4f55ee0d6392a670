/*
 * Defines the rules for a set of cards, each a CardRules subclass whose OnInstantiate registers
 * abilities through a fluent builder: a trigger or cost, then Instruction, optional targeting or
 * Choice, then Effects that produce RulesEffect objects. Some classes nest their own StateEffect
 * or RulesEffect types, which those abilities create to change costs, memory, strength, subtypes
 * or ice position while active. Several trace subroutines build a TraceEffect whose callback
 * creates a one-shot delayed trigger on OnTraceResult, and that trigger's effects apply only when
 * the Corp's strength beats the Runner's. Salvage rebuilds its subroutine list from its
 * advancement tokens in DoHackySubroutineModification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Netrunner.Cards.Genesis
{
    public class CortezChip : CardRules
    {
        public override void OnInstantiate()
        {
            // Trashing this card is the cost; the Runner may pick any ice in the game, and the
            // resulting state is scoped to the current turn.
            AddPaidAbility(Costs.TRASH).Instruction()
                .Targets_RunnerPicksOneOf(data => data.GameState.GetAllIce())
                .Effects(data => new StateCreationEffect(new CortezState(data.GetTarget()), RulesScope.Turn));
        }
        public class CortezState : StateEffect
        {
            CardInstance mTarget;
            /// <summary>
            /// Remaps mTarget through the ConversionContext, so the converted copy points at the
            /// matching CardInstance there instead of at the source instance.
            /// </summary>
            protected override void PostConvert(StateEffect converted, ConversionContext context)
            {
                (converted as CortezState).mTarget = context.GetCardInstance(mTarget);
            }
            public CortezState(CardInstance target)
            {
                mTarget = target;
            }

            public override List<AdditionalCost> GetAdditionalCostModifier(CardInstance context, Server server)
            {
                List<AdditionalCost> costs = new List<AdditionalCost>();
                // This is a reference comparison, so only the chosen ice gains the extra 2-credit
                // rez cost. Any other card gets an empty list, which adds no modifier.
                if (mTarget == context)
                {
                    costs.Add(new AdditionalCost("", SpendingType.Rez, Costs.FromCredits(2)));
                }
                return costs;
            }
        }
    }
    public class Dinosaurus : CardRules
    {
        public override bool CanHostCard(CardInstance thisCard, CardInstance target)
        {
            // Hosting needs four things: nothing is hosted yet, the printed subtypes
            // (Info.SubTypes) lack AI, the card is a program, and its final subtypes include
            // Icebreaker.
            return thisCard.HostChildren.Count == 0 && target.Info.SubTypes.Contains(Subtype.AI) == false && target.IsProgram && target.GetFinalSubtypes().Contains(Subtype.Icebreaker);
        }
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new DinosaurusState());
            // Only the first hosted child gets +2; a hosted breaker of strength 3 reads 5. With no
            // children, Any() is false, so HostChildren[0] is never indexed.
            AddStaticAbility(card => new ModifyCardStrengthState(pData => pData.CardSource.HostChildren.Any() && pData.CardSource.HostChildren[0] == pData.CardToModify ? 2 : 0));
        }
        public override int GetHostCapacity()
        {
            return 1;
        }
        public override bool OverHostLimit(List<CardInstance> hostedcards)
        {
            // Matches the capacity of 1: two or more hosted cards are over the limit.
            return hostedcards.Count > 1;
        }
        public class DinosaurusState : StateEffect
        {
            /// <summary>
            /// Cards hosted on Owner return false, so their memory cost is not counted. Every other
            /// card counts normally.
            /// </summary>
            public override bool CountMemoryCost(CardInstance context)
            {
                if (Owner.HostChildren.Contains(context) == false)
                {
                    return true;
                }
                return false;
            }
        }
    }
    public class Doppelganger : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(1));
            // After a successful run ends, the Runner may start a run on any server, at most once
            // per turn.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRunEnded).Optional()
                .OncePerTurn().Instruction_RunAnyServer();
        }
    }
    public class DysonMemChip : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(1));
            AddStaticAbility(card => new BaseLinkModifierStateEffect(1));
        }
    }
    public class e3FeedbackImplants : CardRules
    {
        public override void OnInstantiate()
        {
            // Each broken subroutine offers an optional nested 1-credit cost. The icebreaking
            // instruction with argument 1 follows only if that cost was paid.
            AddTriggeredAbility(EventTrigger.OnSubroutineBroken).Optional().Instruction_NestedCreditCost(1).IfPaid()
                .IcebreakingInstruction(1);
        }
    }
    public class HQInterface : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => ModifyAccessAmountState.AgainstHQ(1));
        }
    }
    public class MureshBodysuit : CardRules
    {
        public override void OnInstantiate()
        {
            // An interrupt runs against pending effects before they resolve. IsRelevant decides
            // whether it applies, and it prevents 1 meat damage.
            AddTriggeredInterruptAbility().RelevanceCondition(IsRelevant)
                .Instruction()
                .Effects(_ => new PreventDamageEffect(1, DamageType.Meat));
        }

        /// <summary>
        /// Relevant only when the pending effects hold a preventable meat DamageEffect with a
        /// positive amount and no meat damage has been attempted this turn. For example, the second
        /// meat damage in a turn sees TotalMeatDamageAttempted above 0, so nothing is prevented.
        /// </summary>
        bool IsRelevant(AbilityInvocationData data, List<RulesEffect> effects)
        {
            bool effectExists = effects.Any(e => e is DamageEffect d && d.mType == DamageType.Meat && d.ActualAmount > 0 && d.mIsPreventable);
            bool damageAlreadyDone = data.GameState.TurnHistory.TotalMeatDamageAttempted() > 0;
            return effectExists && !damageAlreadyDone;
        }
    }
    public class PlascreteCarapace : CardRules
    {
        public override void OnInstantiate()
        {
            // Four power counters are loaded on install and each prevention spends one. After the
            // fourth prevention the counters are empty and the card is trashed.
            LoadCounters(EventTrigger.OnInstall, 4, CounterType.Power);
            WhenCountersEmpty_Trash(CounterType.Power);
            PaidInterruptAbility_PreventTypedDamage(Costs.ONE_POWER_COUNTER, 1, DamageType.Meat);
        }
    }

    public class RDInterface : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => ModifyAccessAmountState.AgainstRnD(1));
        }
    }
    public class Replicator : CardRules
    {
        public override void OnInstantiate()
        {
            // When another hardware card is installed, the Runner may search the deck for one card
            // with the same title and add it to hand.
            AddTriggeredAbility(EventTrigger.OnOtherInstalled)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.Info.Type == CardType.Hardware).Optional()
                .Instruction_SearchDeckForOneCard(
                    (data, card) => card.Info.Title == data.TriggerParameters.SubjectCard.Info.Title
                ).Instruction_AddSearchedCardsToHand();
        }
    }
    public class SpinalModem : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(1));
            // Core damage on a successful trace happens only while a run is in progress, that is,
            // when RunState is not None.
            AddTriggeredAbility(EventTrigger.OnTraceSuccessful).TriggerCondition(data => data.GameState.RunState != RunState.None)
                .Instruction_Damage(1, DamageType.Core);
            // Hosted credits can pay only for Use spending on cards whose final subtypes include
            // Icebreaker. MaxRecurringCredits below caps them at 2.
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData => pData.SpendingType == SpendingType.Use && pData.CardToPayFor.GetFinalSubtypes().Contains(Subtype.Icebreaker)));
        }
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 2;
        }
    }
    public class Bullfrog : CardRules
    {
        /// <summary>
        /// Stores the ice and a server ID rather than a server, and looks the server up by ID only
        /// when the effect activates.
        /// </summary>
        public class MoveIceEffect : RulesEffect
        {
            CardInstance IceToMove;
            int ServerId;
            public MoveIceEffect(CardInstance iceToMove, int choice)
            {
                IceToMove = iceToMove;
                ServerId = choice;
            }
            public override void OnActivate()
            {
                mGameSession.RulesInterface.MoveIceToServer_Outermost(IceToMove, mGameSession.GameState.GetServerByID(ServerId));
            }
        }
        public override void OnInstantiate()
        {
            AddSubroutineAbility("You and the Runner secretly spend 0credit, 1credit or 2credit. Reveal spent credits. If you and the Runner spent a different number of credits, move Bullfrog so that it is the outermost piece of ice protecting another server (the Runner continues the run from this new position and is now running on this new server).").Instruction().Effects(data => new PsiEffect());
            // When the psi amounts differ, the Corp picks from every server except the one
            // Bullfrog is on. OptionIds and EnabledOptions come from the same filtered sequence,
            // so their lengths match and every option is enabled. The chosen ID then feeds
            // MoveIceEffect.
            TriggeredAbility_ThisCard_PsiDifferent().Instruction().Choice("BullfrogServerChoice",
                    data => new SelectServerRequest()
                    {
                        DecidingPlayer = PlayerSide.Corporation,
                        OptionIds = data.GameState.Servers.Where(s => s != data.SourceCard.Server).Select(s => s.InstanceID).ToList(),
                        EnabledOptions = data.GameState.Servers.Where(s => s != data.SourceCard.Server).Select(s => true).ToList()
                    })
                .Effects(data => new MoveIceEffect(data.SourceCard, (data.DecisionResponses["BullfrogServerChoice"] as SelectServerResponse).Choice));
        }
    }
public class BurkeBugs : CardRules
{
    /// <summary>
    /// One constant feeds both the displayed text, through F, and the TraceEffect, so the two
    /// cannot drift apart.
    /// </summary>
    const int BurkeBugsTraceStrength = 0;

    public override void OnInstantiate()
    {
        AddSubroutineAbility("Trace({0}) - If successful, the runner trashes 1 installed program.".F( BurkeBugsTraceStrength)).Instruction().Effects(
              data => new TraceEffect(BurkeBugsTraceStrength, data, GenerateBurkeBugsTraceTrigger));

    }

    Ability GenerateBurkeBugsTraceTrigger()
    {
        // The delayed trigger fires once on the trace result. Success needs a strictly greater
        // Corp strength, so a tie fails; the Runner then picks an installed program to trash.
        return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).TriggerCondition(data => data.TriggerParameters.CorpTraceStrength > data.TriggerParameters.RunnerTraceStrength).Instruction().Targets_RunnerPicksOneOf(
               data => data.GameState.InstalledPrograms()).Effects(
               data => new TrashEffect(data.GetTarget(), PlayerSide.Runner));
    }
}

public class Caduceus : CardRules
{
    public override void OnInstantiate()
    {
        // Two independent trace subroutines: strength 3 for credits and strength 2 to end the run.
        CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility("Trace(3) - If successful, the Corp gains 3{credit}."), 3, data => new GainCreditsEffect(PlayerSide.Corporation, 3));
        CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility("Trace(2) - If successful, end the run."), 2, data => new EndTheRunEffect());

    }
}
public class Chimera : CardRules
{
    public override void OnInstantiate()
    {
        // On rez the Corp picks one of three labels. The index returned by GetSimpleOptionChoice
        // maps into the Subtype array in the same order, so choice 1 gives CodeGate.
        AddTriggeredAbility(EventTrigger.OnRez).Instruction().Choice(
                    data => new SelectSimpleOptionRequest()
                    {
                        DecidingPlayer = PlayerSide.Corporation,
                        Minimum = 1,
                        Maximum = 1,
                        Options = new List<string>() { "Sentry", "Code Gate", "Barrier" },
                        EnabledOptions = new List<bool>() { true, true, true }
                    })
                .Effects(data => new StateCreationEffect(new SubtypeModiferState((new Subtype[] { Subtype.Sentry, Subtype.CodeGate, Subtype.Barrier })[data.GetSimpleOptionChoice()])
                {
                    //Base state for rez and between turns with no set duration
                    StateBasedExpirationFunc = (AbilityInvocationData staticStateData) => { 
                        return staticStateData.SourceCard.IsRezzed != true; } //The effect lasts until the source goes derezzed
                }, RulesScope.None, data.SourceCard));
        // At the end of either player's turn the card derezzes, which trips the subtype state's
        // expiration check above.
        AddTriggeredAbility(EventTrigger.OnCorpTurnEnd, EventTrigger.OnRunnerTurnEnd).Instruction().Effects(data => new DerezEffect(data.SourceCard));
        Subroutine_EndTheRun();
    }
}
public class DataHound : CardRules
{
    public override void OnInstantiate()
    {
        AddSubroutineAbility("Trace(2) - If successful, look at a number of cards from the top of the Runner's stack equal to the amount by which your trace strength exceeded his or her link strength. Trash 1 of those cards, and arrange the rest in any order.").Instruction().Effects(
            data => new TraceEffect(2, data, () => GenerateDataHoundTraceTrigger()));
    }

    Ability GenerateDataHoundTraceTrigger()
    {
        return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).TriggerCondition(data => data.TriggerParameters.CorpTraceStrength > data.TriggerParameters.RunnerTraceStrength).Instruction().OnBegin(data =>
        {
            // The disparity sets how many cards are looked at: Corp 5 against Runner 2 stores the
            // top 3. The trash target is picked from the stored list, and the remaining cards,
            // minus that target, are then ordered.
            int disparity = data.TriggerParameters.CorpTraceStrength - data.TriggerParameters.RunnerTraceStrength;
            data.Store("looked_at_cards", data.GameState.StackTop(disparity));
        }).Effects(
                   data => new LookAtCardEffect(data.GameState.StackTop(data.TriggerParameters.CorpTraceStrength - data.TriggerParameters.RunnerTraceStrength), PlayerSide.Corporation, false
                   )).Instruction().Targets_CorpPicksOneOf(data => data.Retrieve<List<CardInstance>>("looked_at_cards")).Effects(data => new TrashEffect(data.GetTarget())).Instruction().Choice("order_to_put_back_on_stack", data => new OrderCardsRequest()
                   {
                       DecidingPlayer = PlayerSide.Corporation,
                       CardIds = data.Retrieve<List<CardInstance>>("looked_at_cards").
                       Where(card => card != data.GetTarget()).Select(card => card.InstanceID).ToList()
                   })
                   .Effects(data =>
                   {
                       // Each ID in the Corp's chosen order becomes a MoveCardsEffect to the
                       // stack. The array is reversed relative to that order before it is
                       // returned.
                       RulesEffect[] retval = data.GetTypedDecision<OrderCardsResponse>("order_to_put_back_on_stack").OrderedCardIds
                           .Select(id => data.GameState.GetInstanceFromId(id))
                           .ToList().Select((cardToPutBack) => new MoveCardsEffect(cardToPutBack, CardInstanceZoneType.Stack, true))
                           .Reverse()
                           .ToArray();
                       return retval;
                   });
    }
}
public class Draco : CardRules
{
    const int DracoTrace = 2;

    public override void OnInstantiate()
    {
        // On rez the Corp may pay X credits, and the XCredits predicate accepts any X. X power
        // counters are placed, and the next line adds them to strength: X = 3 gives +3.
        CardDefinitionUtilities.Instructions_NestedCost_Effect(AddTriggeredAbility(EventTrigger.OnRez).Optional(), data => new Costs() { XCredits = XCostContext => true }, data => new PlacePowerCounterEffect(data.X));
        StaticAbility_ModifyOwnStrength(pData => pData.CardSource.PowerCounters);

        var traceString = string.Format("Trace({0}) - If successful, give the Runner 1 tag and end the run.", DracoTrace);
        // A successful trace returns both effects together, 1 tag and end the run.
        CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility(traceString), DracoTrace, (data) => new RulesEffect[] { new TagsEffect(1), new EndTheRunEffect() });
    }
}
public class Eli10 : CardRules
{
    public override void OnInstantiate()
    {
        // One bioroid break ability costing 1, then two end-the-run subroutines.
        PaidAbility_BioroidBreak(1);
        Subroutine_EndTheRun();
        Subroutine_EndTheRun();
    }
}
public class Flare : CardRules
{
    const int FlareTrace = 6;

    //Flare's text Trace(6) - If successful, trash 1 piece of hardware, do 2 meat damage (cannot be prevented), and end the run.
    public override void OnInstantiate()
    {
        AddSubroutineAbility("Trace({0}) - If successful, trash 1 piece of hardware, do 2 meat damage (cannot be prevented), and end the run.".F(FlareTrace)).Instruction().Effects(
              data => new TraceEffect(FlareTrace, data, GenerateFlareTraceTrigger));

    }

    Ability GenerateFlareTraceTrigger()
    {
        return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).TriggerCondition(data => data.TriggerParameters.CorpTraceStrength > data.TriggerParameters.RunnerTraceStrength).Instruction()
               .Targets_CorpPicksOneOf(data => data.GameState.Rig.Where(card => card.Info.Type == CardType.Hardware).ToList()
               ).Effects(data => new RulesEffect[] { new TrashEffect(data.GetTarget()), new DamageEffect(2, DamageType.Meat, false), new EndTheRunEffect() });
    }
}

public class Hourglass : CardRules
{
    /// <summary>
    /// The constant is used only in the subroutine text. Each LoseClicksEffect is built with just
    /// the player side.
    /// </summary>
    const int SubroutineRunnerLoseClick = 1;

    //All 3 subroutines are the same, runner loses 1 click
    public override void OnInstantiate()
    {
        AddSubroutineAbility(string.Format("The Runner loses {0} click.", SubroutineRunnerLoseClick)).Instruction().Effects(data => new LoseClicksEffect(PlayerSide.Runner));
        AddSubroutineAbility(string.Format("The Runner loses {0} click.", SubroutineRunnerLoseClick)).Instruction().Effects(data => new LoseClicksEffect(PlayerSide.Runner));
        AddSubroutineAbility(string.Format("The Runner loses {0} click.", SubroutineRunnerLoseClick)).Instruction().Effects(data => new LoseClicksEffect(PlayerSide.Runner));
    }
}
public class Janus10 : CardRules
{
    const int Janus10Core = 1;
    const int Janus10BreakingCost = 1;

    //subroutine 1,2,3,4 deal 1 core damage each to the runner. 
    public override void OnInstantiate()
    {
        // One bioroid break ability at a cost of 1, followed by four subroutines that each do 1
        // core damage.
        PaidAbility_BioroidBreak(Janus10BreakingCost);
        Subroutine_Damage(Janus10Core, DamageType.Core);
        Subroutine_Damage(Janus10Core, DamageType.Core);
        Subroutine_Damage(Janus10Core, DamageType.Core);
        Subroutine_Damage(Janus10Core, DamageType.Core);
    }
}
public class PopupWindow : CardRules
{
    public override void OnInstantiate()
    {
        // The Corp gains 1 credit on each encounter. The subroutine ends the run unless the Runner
        // pays the nested 1-credit cost.
        AddTriggeredAbility(EventTrigger.OnEncounter).Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 1));
        CardDefinitionUtilities.Instructions_NestedNegateCreditCost_Effect(AddSubroutineAbility("End the run unless the Runner pays 1{credit}."), PlayerSide.Runner, 1, (data) => new EndTheRunEffect());
    }
}
public class Salvage : CardRules
{
    public override void OnInstantiate()
    {
        // Advancement is allowed only on this card itself and only while it is rezzed.
        AddStaticAbility_AlwaysActive(card => new CanBeAdvancedState(pData => pData.CardToAdvance.CardState == CardState.Rezzed && pData.CardToAdvance == pData.CardSource));
    }
    public override void DoHackySubroutineModification(CardInstance card)
    {
        // Keeps VariableSubroutines in step with the advancement token count. With 3 tokens and 1
        // subroutine, the first loop adds 2; if the tokens later drop to 1 with 3 subroutines, the
        // second loop removes 2.
        int gainedTraces = card.AdvancementTokens;
        //Add any gained traces
        while (card.VariableSubroutines.Count < gainedTraces)
        {
            // Each added entry is a new independent Trace(2) subroutine that gives 1 tag on
            // success.
            var traceSubroutine = CardDefinitionUtilities.Instruction_Trace(CreateIndependentSubroutineAbility().Description("Trace(2) - If successful, give the Runner 1 tag."), 2, (data) => new TagsEffect(1));
            card.VariableSubroutines.Add(traceSubroutine);
        }
        //Just in case remove any missing traces
        while (card.VariableSubroutines.Count > gainedTraces)
        {
            // Removes from the front of the list; every entry is built the same way by the loop
            // above.
            card.VariableSubroutines.RemoveAt(0);
        }
    }
}
}
