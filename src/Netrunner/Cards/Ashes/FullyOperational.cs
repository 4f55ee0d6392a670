/*
 * Defines a card that lets the Corporation choose, several times, between gaining 2 credits and
 * drawing 2 cards. A counter stored in the ability data at the start drives a loop back to the
 * "make_choice" instruction until it reaches zero.
 */
using System.Linq;
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Ashes
{
    public class FullyOperational : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().OnBegin(data => {
                // The count is 1 plus 1 for each remote server that has both a root card and ice.
                // For example, two such remotes give 3 choices.
                data.Store("repeat_count", 1 + data.GameState.RemoteServers.Count(
                    s => s.Root.Any() && s.Ice.Any()
                ));
            }).Goto(data=>"make_choice")
            .Instruction()
            .Label("make_choice")
            .Choice("credits_or_cards", ChooseCreditsOrCards)
            .Effects(data => 
                data.DecisionResponses["credits_or_cards"] is SelectSimpleOptionResponse sres && sres.ChosenIndices[0] != 0 ? 
                    new DrawCardsEffect(PlayerSide.Corporation, 2) : new GainCreditsEffect(PlayerSide.Corporation, 2)
            ).Goto(data=> {
                // The count is decremented and stored back so the next pass sees it. With a count
                // of 3, the choice runs three times and then goes to "end".
                var counter = data.Retrieve<int>("repeat_count") - 1;
                data.Store("repeat_count", counter);
                return counter == 0 ? "end" : "make_choice";
             });
        }

        SelectSimpleOptionRequest ChooseCreditsOrCards(AbilityInvocationData data)
        {
            var opts = new List<string>(){ "Gain 2{credit}", "Draw 2 cards" };
            return new SelectSimpleOptionRequest(){ DecidingPlayer = PlayerSide.Corporation, Minimum = 1, Maximum = 1, Options=opts,
                EnabledOptions=new List<bool>{true, true}};
        }
    }
}
