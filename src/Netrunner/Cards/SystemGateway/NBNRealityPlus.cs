/*
 * When tags are gained, the Corporation chooses either to gain 2 credits or to draw 2 cards.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6125
    public class NBNRealityPlus : CardRules
    {
        public override void OnInstantiate()
        {
            // Fires only while the turn history holds no TagRecord.
            AddTriggeredAbility(EventTrigger.OnTagsGained)
            .TriggerCondition(data => data.GameState.TurnHistory.None<TagRecord>())
            .Instruction()
            .Choice("NBNRealityPlusChoice", data => new SelectSimpleOptionRequest() { DecidingPlayer = PlayerSide.Corporation, Minimum = 1, Maximum = 1, Options = new List<string>() { "Gain 2{credit}", "Draw 2 cards" }, EnabledOptions = new List<bool>() { true, true } })
            .Effects(data =>
            {
                var choice = data.DecisionResponses["NBNRealityPlusChoice"] as SelectSimpleOptionResponse;
                // Minimum and Maximum are both 1, so ChosenIndices has exactly one entry. Index 0
                // means credits, and any other index falls through to drawing cards.
                return  (choice.ChosenIndices[0] == 0) ? new RulesEffect[] { new GainCreditsEffect(PlayerSide.Corporation, 2) } : new RulesEffect[] { new DrawCardsEffect(PlayerSide.Corporation, 2) }; } );
        }
    }
}
