using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Euler
    /// * Icebreaker {str 1} {PointValues 2}
    /// Untranslated text from reference DB:  
    /// On install: Gain ?? until the end of the turn. 2[Credit]: +1 [Str] for the rest of the turn. {add-subtype: Code Gate}. 
    /// ? [Credit]: Break 1 Barrier subroutine or 2 Code Gate subroutines. {AUTOBREAK}
    /// To translate:
    /// ON INSTALL: Give rest of turn subtype Code Gate.
    /// ? [credit]: Break 1 Barrier subroutine or 2 Code Gate subroutines. {AUTOBREAK}
    /// ? [credit]: +1 [Strength] for the remainder of the turn.
    /// </summary>
    public class Euler : CardRules
    {
        public override void OnInstantiate()
        {
            // On install, this card gets a cost-free ability until end of turn that breaks 1 Code
            // Gate subroutine and can autobreak. The grant targets the source card itself.
            AddTriggeredAbility(EventTrigger.OnInstall)
                .Instruction()
                .Effects(data =>
                    new StateCreationEffect(
                        new GrantAbilityRulesState(
                            CardDefinitionUtilities.IcebreakingInstruction(
                                CardDefinitionUtilities.Interface(
                                    CardDefinitionUtilities.IcebreakingConditions(
                                        CreateIndependentPaidAbility(Costs.NONE)
                                            .Description("Break Code Gate subroutine")
                                            .Tag(AbilityTag.Icebreaking),
                                        new[] { Subtype.CodeGate })),
                                1)
                                .AutoBreak(1),
                            data.SourceCard,
                            pd => pd.Target == pd.Candidate),
                        RulesScope.Turn,
                        data.SourceCard)); // Once installed, the Euler can now pay for Code Gate break subs

            // Once the turn ends, Code Gate breaking falls back to this paid ability alone.
            StandardIcebreakingAbility(2, 2, new[] { Subtype.CodeGate });
            StandardPumpAbility(1, 1);
        }
    }
}
