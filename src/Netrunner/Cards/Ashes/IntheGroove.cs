/*
 * Defines an event that can be played only before any click is spent. For the rest of the turn it
 * rewards each qualifying Runner install with a card or a credit.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class IntheGroove : CardRules
    {
        public override void OnInstantiate()
        {
            // Requires RunnerClicksSpent to be exactly 0, which makes it a first-click play.
            AddPlayCondition(data => data.GameState.RunnerClicksSpent == 0);
            // The delayed trigger is scoped to the turn, so it stops firing when the turn ends.
            AddPlayAbility().Instruction().RegisterDelayedTrigger(RulesScope.Turn, GenerateInTheGrooveDelayedTrigger);
        }
        
        private Ability GenerateInTheGrooveDelayedTrigger() {
            // Filters to Runner cards with a printed cost of at least 1, and can fire once for
            // each such install. Choice index 0 draws a card; any other index gains 1 credit.
            return CreateDelayedTrigger(EventTrigger.OnOtherInstalled, TriggerPersistence.FireMultipleTimes).TriggerCondition(
                    data => data.TriggerParameters.SubjectCard.Info.Side == PlayerSide.Runner).TriggerCondition(
                    data => data.TriggerParameters.SubjectCard.Info.Cost >= 1)
                .Instruction().Choice(data => new SelectSimpleOptionRequest(){ DecidingPlayer = PlayerSide.Runner, Minimum = 1, Maximum = 1, Options = new List<string> { "Draw 1 card.", "Gain 1{credit}." }, EnabledOptions = new List<bool> { true, true }})
                .Effects(data => data.GetSimpleOptionChoice() == 0 ?  new RulesEffect[]{new DrawCardsEffect(PlayerSide.Runner, 1)} : new RulesEffect[] { new GainCreditsEffect(PlayerSide.Runner, 1)});
        }
    }
}
