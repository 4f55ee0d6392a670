using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// 
    /// * Icebreaker {str 1} {PointValues 3}
    /// * On install: Gain ?? until the end of the turn. 1 [Credit]: +1 [Str] for the rest of the turn. {add-subtype: Barrier}.
    /// * ? [Credit]: Break 1 Code Gate subroutine or 1 Barrier subroutine. {AUTOBREAK}
    /// * ? [Credit]: +1 [Str] for the remainder of the turn. Use only if you'd 3 or more virtual resources installed.
    /// 
    /// </summary>
    public class Penrose : CardRules
    {
        /// <summary>
        /// Abilities are registered in this order: the install trigger, the Code Gate breaker, then
        /// the pump.
        /// </summary>
        public override void OnInstantiate()
        {
            // The Barrier-breaking ability lasts only for RulesScope.Turn, so from the next turn
            // only the Code Gate ability below can break. The grant predicate matches only when
            // the candidate is the target, so only this card gets the ability.
            AddTriggeredAbility(EventTrigger.OnInstall)
                .Instruction()
                .Effects(data =>
                    new StateCreationEffect(
                        new GrantAbilityRulesState(
                            CardDefinitionUtilities.IcebreakingInstruction(
                                CardDefinitionUtilities.Interface(
                                    CardDefinitionUtilities.IcebreakingConditions(
                                        CreateIndependentPaidAbility(Costs.FromCredits(1))
                                            .Description("Break Barrier subroutine")
                                            .Tag(AbilityTag.Icebreaking),
                                        new[] { Subtype.Barrier })),
                                1)
                                .AutoBreak(1),
                            data.SourceCard,
                            pd => pd.Target == pd.Candidate),
                        RulesScope.Turn,
                        data.SourceCard)); // Once installed, the Penrose can now pay for Barrier break subs

            // Code Gate subroutines can be broken at any time, one per credit paid.
            StandardIcebreakingAbility(1, 1, new[] { Subtype.CodeGate });
            // Only credits coming from a card whose final subtypes include Stealth can pay for
            // this pump.
            StandardPumpAbility(1, 3)
                .CreditSourceRestriction(ci => ci.GetFinalSubtypes().Contains(Subtype.Stealth));
                
        }
    }
}
