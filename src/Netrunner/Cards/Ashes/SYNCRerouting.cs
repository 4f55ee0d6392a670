/*
 * At the start of each run the runner picks between paying four credits and taking one tag, then
 * the chosen branch resolves.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Ashes
{
    public class SYNCRerouting : CardRules
    {
        public override void OnInstantiate()
        {
            // The card cannot be played while a lockdown is active.
            PlayRestriction_NoActiveLockdown();
            // The pay option is enabled only when the runner can afford 4 credits, while the tag
            // option always stays open, so a choice always exists. Index 0 jumps to the "pay"
            // label and anything else to "tag". The tag branch jumps to "end" so it skips the
            // payment that follows it.
            AddTriggeredAbility(EventTrigger.OnRunBegin).Instruction()
            .Choice("pay_or_tag", data => new SelectSimpleOptionRequest
            {
                DecidingPlayer = PlayerSide.Runner,
                Minimum = 1,
                Maximum = 1,
                Options = new List<string>
                {
                    "Pay 4{credit}",
                    "Take 1 tag"
                },
                EnabledOptions = new List<bool>
                {
                    data.GameState.CanPayCosts(null, Costs.FromCredits(4), SpendingType.None,
                        PlayerSide.Runner, null, null), true
                }
            }).Goto(data => (data.DecisionResponses["pay_or_tag"] as SelectSimpleOptionResponse).ChosenIndices[0] == 0 ? "pay" : "tag")

            .Instruction().Label("tag").Effects(data => new TagsEffect(1)).Goto(data => "end")
            .Instruction().Label("pay").MandatoryNestedCost(data => new NestedCost
            {
                CostOptions = new[] { Costs.FromCredits(4) }, Side = PlayerSide.Runner
            });
        }
    }
}
