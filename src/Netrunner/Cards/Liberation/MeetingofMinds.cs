/*
 * Defines a play event driven by two named choices: first Connection or Virtual, then whether to
 * search the stack. A Goto either enters the search step or jumps to the reveal step. In the
 * reveal step the Runner may target any number of grip cards of the chosen subtype. Those cards
 * are revealed and the Runner gains 1 credit per target. Whenever the subtype is needed, it is
 * read again from the stored choice through GetChosenSubtype.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;

namespace Netrunner.Cards.Liberation
{
    public class MeetingofMinds : CardRules
    {
        /// <summary>
        /// In "search_choice", index 0 (Search stack) goes to the "search" label and index 1
        /// (Decline) jumps straight to "reveal". Reveal targets range from 0 to the count of
        /// matching grip cards, so revealing none gains 0 credits. For example, with three Virtual
        /// cards in grip and two revealed, the Runner gains 2 credits.
        /// </summary>
        public override void OnInstantiate()
        {
            // Choose Connection or Virtual. You may search your stack for a card of that subtype, reveal it and add it to your grip.
            // Then reveal any number of cards of that subtype in your grip and gain 1 credit for each card revealed.
            CardDefinitionUtilities.Instruction_RevealAndAddSearchedCardToHand(
                CardDefinitionUtilities.Instruction_SearchDeckForOneCard(
                    
                    AddPlayAbility().
                        Instruction().
                        Choice("subtype_choice", (data) => new SelectSimpleOptionRequest()
                        {
                            DecidingPlayer = PlayerSide.Runner, 
                            Minimum = 1,
                            Maximum = 1,
                            Options = new List<string> { "Connection", "Virtual" } ,
                            EnabledOptions = new List<bool> { true, true }
                        }).
                        
                        Instruction().
                        Choice("search_choice", (data) => new SelectSimpleOptionRequest()
                        {
                            DecidingPlayer = PlayerSide.Runner,
                            Minimum = 1,
                            Maximum = 1,
                            Options = new List<string> { "Search stack", "Decline" },
                            EnabledOptions = new List<bool> { true, true }
                        }).

                        Goto((data) => data.GetSimpleOptionChoice("search_choice") == 0? "search" : "reveal"), 
                        
                    (data, card) => card.GetFinalSubtypes().Contains(GetChosenSubtype(data)))
                    .Label("search"))
                .Instruction()
                .Label("reveal")
                .Targets((data) => new TargetDefinition() { 
                    ChoosingPlayer = PlayerSide.Runner, 
                    Min = 0,
                    Max = data.GameState.GetGripForRevealOrTrash().Count(card => card.GetFinalSubtypes().Contains(GetChosenSubtype(data))) ,
                    ValidTargets = data.GameState
                            .GetGripForRevealOrTrash()
                            .Where(card => card.GetFinalSubtypes().Contains(GetChosenSubtype(data)))
                            .ToList() })
                .Effects((data) => new RevealEffect(PlayerSide.Runner, data.GetTargetList()))
                .Instruction() // [Then...]
                .Effects((data) => new GainCreditsEffect(PlayerSide.Runner, data.GetTargetList().Count) ); // Result
        }

        /// <summary>
        /// Maps the stored "subtype_choice" index to a subtype: 0 gives Connection and any other
        /// index gives Virtual, matching the order of the options list.
        /// </summary>
        private Subtype GetChosenSubtype(AbilityInvocationData data)
        {
            return data.GetSimpleOptionChoice("subtype_choice") == 0? Subtype.Connection : Subtype.Virtual;
        }
    }
}
