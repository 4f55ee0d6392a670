/*
 * Runs HQ and, on a successful HQ run, replaces the breach with a reveal-and-sort sequence. Random
 * HQ cards are revealed, then the runner splits at most 2 of them into a top group and a bottom
 * group, which go to the top and bottom of R&D. The reveal is skipped when HQ is empty, and the
 * sorting instruction runs only if a reveal record exists, so an empty HQ ends the replacement
 * with nothing moved.
 */
using Netrunner.Cards.Liberation;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class Burner : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_RunHQ(AddPlayAbility());

            AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnSuccessfulRun })
                .TriggerCondition(dtData => dtData.GameState.CurrentServer is HQ)
                .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }

        /// <summary>
        /// The second instruction reads the CardsRevealedRecord the first one left in
        /// ResolutionHistory; Single() requires exactly one such record. Groups have minimum 0 and
        /// MaxTotalCards 2, so the runner may place none, both on top, or one on top and one on the
        /// bottom.
        /// </summary>
        private Ability BreachReplacementGenerator()
        {
            return CreateBreachReplacementTrigger().Instruction()
                .InstructionCondition(data => data.GameState.HQ.Hand.Any())
                .Effects(data => new RevealEffect(PlayerSide.Runner, GetThreeRandomCardsToReveal(data)))
                .Instruction()
                .InstructionCondition(data => data.ResolutionHistory.OfType<CardsRevealedRecord>().Any())
                .Choice(data => new GroupCardsRequest()
                {
                    CardIds = data.ResolutionHistory.OfType<CardsRevealedRecord>().Single().RevealedCards
                                .Select(card => card.InstanceID).ToList(),
                    DecidingPlayer = PlayerSide.Runner,
                    MinCardsPerGroup = new List<int>() { 0, 0 },
                    MaxCardsPerGroup = new List<int>() { int.MaxValue, int.MaxValue },
                    MaxTotalCards = 2
                })
                .Effects(PutCardsOnTopAndBottom);
        }

        /// <summary>
        /// Group 0 goes to the front of R&amp;D and group 1 to the back; the assert enforces the
        /// two-group shape set by the request.
        /// </summary>
        RulesEffect[] PutCardsOnTopAndBottom(AbilityInvocationData data)
        {
            var groups = data.GetChosenGroups();
            Asserts.True(groups.Count == 2);
            var topCards = groups[0];
            var bottomCards = groups[1];
            MoveCardsEffect topEffect = new MoveCardsEffect(topCards, CardInstanceZoneType.RnD, moveToFront: true);
            MoveCardsEffect bottomEffect = new MoveCardsEffect(bottomCards, CardInstanceZoneType.RnD, moveToFront: false);
            return new RulesEffect[] { topEffect, bottomEffect };
        }

        /// <summary>
        /// Picks 3 HQ cards through the game state's RNG rather than a local random source.
        /// </summary>
        private List<CardInstance> GetThreeRandomCardsToReveal(AbilityInvocationData data)
        {
            return data.GameState.HQ.Hand.RandomUniqueList(3, data.GameState.RNG);
        }
    }
}
