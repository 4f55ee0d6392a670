/*
 * Three icebreakers wait in the heap and share one pattern. While there, each watches encounters
 * with ice of its matching subtype (code gate, sentry or barrier) and offers the Runner to install
 * it from the heap. Once installed, each has a paid ability that first raises strength for the
 * encounter and then breaks subroutines. Breaking is gated by InstructionConditions_HeapBreakers
 * on the matching subtype. BlackOrchestra and MKUltra pay a fixed 3 credits for +2 strength and up
 * to 2 breaks, while Paperclip scales both numbers with the X credits paid.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Flashpoint
{
    public class BlackOrchestra : CardRules
    {
        public override void OnInstantiate()
        {
            // ActiveInZone makes the trigger listen only while the card is in the heap. The second
            // AbilityCondition repeats the heap check, so the install is offered only while the
            // card is still there. The install offer lists just this card.
            AddTriggeredAbility(EventTrigger.OnOtherEncountered)
                .ActiveInZone(CardInstanceZoneType.Heap)
                .AbilityCondition(data => data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.CodeGate))
                .AbilityCondition(data => data.SourceCard.Zone == CardInstanceZoneType.Heap)
                .Instruction()
                .RTA_RunnerMayInstallOneOf(data => new []{data.SourceCard});

            // A fixed price of 3 credits buys +2 strength for the current encounter
            // (RulesScope.Encounter) and up to 2 subroutine breaks.
            AddPaidAbility(Costs.FromCredits(3))
                .Description(
                    "+2 strength. Then, if this program can interface with the code gate you are encountering, " +
                    "break up to 2 subroutines."
                )
                .Instruction()
                .Effects(data => StateCreationEffect.CreateStrengthMod(RulesScope.Encounter, 2, data.SourceCard))
                .IcebreakingInstruction(2)
                .InstructionConditions_HeapBreakers(Subtype.CodeGate);
        }
    }

    public class MKUltra : CardRules
    {
        public override void OnInstantiate()
        {
            // This is the same heap trigger as BlackOrchestra, but it is keyed to the sentry
            // subtype on the encountered ice.
            AddTriggeredAbility(EventTrigger.OnOtherEncountered)
                .ActiveInZone(CardInstanceZoneType.Heap)
                .AbilityCondition(data => data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.Sentry))
                .AbilityCondition(data => data.SourceCard.Zone == CardInstanceZoneType.Heap)
                .Instruction()
                .RTA_RunnerMayInstallOneOf(data => new []{data.SourceCard});

            AddPaidAbility(Costs.FromCredits(3))
                .Description(
                    "+2 strength. Then, if this program can interface with the sentry you are encountering, " +
                    "break up to 2 subroutines."
                )
                .Instruction()
                .Effects(data => StateCreationEffect.CreateStrengthMod(RulesScope.Encounter, 2, data.SourceCard))
                .IcebreakingInstruction(2)
                .InstructionConditions_HeapBreakers(Subtype.Sentry);
        }
    }

    /// <summary>
    /// Unlike the other two, this card splits pumping and breaking into separate instructions. That
    /// lets the subroutine choice be sized by X, and each chosen index becomes its own
    /// BreakSubroutineEffect.
    /// </summary>
    public class Paperclip : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherEncountered)
                .ActiveInZone(CardInstanceZoneType.Heap)
                .AbilityCondition(data => data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.Barrier))
                .AbilityCondition(data => data.SourceCard.Zone == CardInstanceZoneType.Heap)
                .Instruction()
                .RTA_RunnerMayInstallOneOf(data => new []{data.SourceCard});

            // XCredits accepts every candidate X, so X drives both the strength bonus and the
            // break cap. For example, paying 3 gives +3 strength for the encounter and a choice of
            // up to 3 unbroken subroutines.
            AddPaidAbility(new Costs{XCredits = ctx => true})
                .Description(
                    "+X strength. Then, if this program can interface with the barrier you are encountering, " +
                    "break up to X subroutines."
                )
                .Instruction()
                .Effects(data => StateCreationEffect.CreateStrengthMod(RulesScope.Encounter, data.X, data.SourceCard))
                .Instruction()
                .InstructionConditions_HeapBreakers(Subtype.Barrier)
                .Choice("Subroutine", data => CardDefinitionUtilities.GenerateUnbrokenSubroutineChoice(data.X)(data))
                .Effects(data =>
                    data.GetTypedDecision<SelectSubroutinesResponse>("Subroutine").ChosenIndices
                        .Select(index => new BreakSubroutineEffect(index))
                        .ToArray()
                );
        }
    }
}
