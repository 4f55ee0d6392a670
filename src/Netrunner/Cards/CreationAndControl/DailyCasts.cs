/*
 * Loads 8 credits on install and moves 2 of them to the Runner at the start of each Runner turn.
 * It trashes itself once its credits are empty, so with no other spending it pays out over four
 * turns.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.CreationAndControl
{
    public class DailyCasts : CardRules
    {
        public override void OnInstantiate()
        {
	        LoadCredits(EventTrigger.OnInstall, 8);
            WhenCreditsEmpty_Trash();
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin)
             .AutoTrigger(AutoTriggerStep.GainCredits)
	         .Instruction()
             .Effects(data => new TakeCreditsFromCardEffect(PlayerSide.Runner, 2, data.SourceCard));
        }
    }
}
