/*
 * On encounter, starts a trace of base 2 whose result is handled by a delayed trigger with
 * FireOnce persistence. On success, the Runner chooses between losing one click and ending the
 * run.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;

namespace Netrunner.Cards.Lunar
{
    public class Troll : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnEncounter)
            .Instruction()
            .Effects(data => new TraceEffect(2, data, GenerateTrollTraceTrigger));
        }

        /// <summary>
        /// Passed to TraceEffect as a factory method. Option index 0 jumps to the lose_click label
        /// and any other index jumps to etr. After the click loss, Goto routes to "end" instead of
        /// continuing into the etr instruction. The trigger needs Corp strength strictly above
        /// Runner strength.
        /// </summary>
        private Ability GenerateTrollTraceTrigger()
        {
            return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce)
                      .TriggerCondition(data => data.TriggerParameters.CorpTraceStrength > data.TriggerParameters.RunnerTraceStrength)
                      .Instruction().Choice("lose_click_or_etr", data => new SelectSimpleOptionRequest()
                      {
                          DecidingPlayer = PlayerSide.Runner,
                          Options = new List<string>(new[] { "Lose 1 click", "End the Run" }),
                          EnabledOptions = new List<bool>(new[] { true, true }),
                          Minimum = 1, Maximum = 1
                      })
                      .Goto(data => (data.DecisionResponses["lose_click_or_etr"] as SelectSimpleOptionResponse).ChosenIndices[0] == 0 ? "lose_click" : "etr")
                      .Instruction().Label("lose_click").Effects(data => new LoseClicksEffect(PlayerSide.Runner, 1))
                      .Goto(data=>"end")
                      .Instruction().Label("etr").Effects(data => new EndTheRunEffect());
                      
        }

    }
}
