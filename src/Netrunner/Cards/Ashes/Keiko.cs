/*
 * Gives 2 memory and pays the runner 1 credit when a companion supplies spent credits or is
 * installed. Both triggers resolve at the GainCredits auto-trigger step and share one history
 * check.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Keiko : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(2));

            AddTriggeredAbility(EventTrigger.OnCreditsSpent)
                .AutoTrigger(AutoTriggerStep.GainCredits)
                .TriggerCondition(data =>
                    data.TriggerParameters.CreditSourcesSpent?.Any(source => source.SourceCard?.GetFinalSubtypes()?.Contains(Subtype.Companion) == true) == true
                    && HasNotSpentCreditsFromOrInstalledCompanion(data))
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 1));

            AddTriggeredAbility(EventTrigger.OnOtherInstalled)
                .AutoTrigger(AutoTriggerStep.GainCredits)
                .TriggerCondition(data =>
                    data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.Companion) &&
                    HasNotSpentCreditsFromOrInstalledCompanion(data))
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 1));
        }

        /// <summary>
        /// This is false if TurnHistory has an install record for a companion or a credit-spend
        /// record from a companion source; a null Source counts as no match.
        /// </summary>
        private bool HasNotSpentCreditsFromOrInstalledCompanion(AbilityInvocationData data)
        {
            return !data.GameState.TurnHistory.Any<InstallRecord>(r => r.InstalledCard.GetFinalSubtypes().Contains(Subtype.Companion)) 
                   && !data.GameState.TurnHistory.Any<SpendCreditsRecord>(r => r.Source?.GetFinalSubtypes()?.Contains(Subtype.Companion) == true);
        }
    }
}
