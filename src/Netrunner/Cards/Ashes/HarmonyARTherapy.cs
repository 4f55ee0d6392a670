/*
 * Gives a card that can be played only while the heap has cards. The runner picks heap cards with
 * distinct titles, five at most, using a first target list followed by five per-pick lists built
 * by NextDistinctTitleHeapTarget. All picks are moved to the stack and the stack is shuffled. The
 * card then removes itself from the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class HarmonyARTherapy : CardRules
    {

        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.Heap.Any());
            AddPlayAbility().Instruction().Targets(
                data => new TargetDefinition{ChoosingPlayer = PlayerSide.Runner, Min = Math.Min(1,data.GameState.Heap.Count), Max = Math.Min(5, data.GameState.Heap.Count), ValidTargets = data.GameState.Heap}
            ).Targets(
                (data, previousTargets) => NextDistinctTitleHeapTarget(data, previousTargets, 0),
                (data, previousTargets) => NextDistinctTitleHeapTarget(data, previousTargets, 1),
                (data, previousTargets) => NextDistinctTitleHeapTarget(data, previousTargets, 2),
                (data, previousTargets) => NextDistinctTitleHeapTarget(data, previousTargets, 3),
                (data, previousTargets) => NextDistinctTitleHeapTarget(data, previousTargets, 4)
            ).Effects(
                data => new RulesEffect[]{new MoveCardsEffect(data.GetCombinedTargetLists(), CardInstanceZoneType.Stack, false), new ShuffleEffect(CardInstanceZoneType.Stack)}
            ).Instruction().Effects(data => MoveCardsEffect.CreateRemoveFromGame(data.SourceCard));
        }

        /// <summary>
        /// Opens the list for pick pickIndex only when exactly that many cards were picked before
        /// it. The list offers heap cards whose title differs from every earlier pick, with Max 1.
        /// Any other list is closed with Max 0 and no valid targets. For example, after picks
        /// titled A and B, index 2 offers every heap card not titled A or B, while indices 3 and 4
        /// stay closed. If nothing remains, the list closes too.
        /// </summary>
        internal static TargetDefinition NextDistinctTitleHeapTarget(AbilityInvocationData data, List<CardInstance> previousTargets, int pickIndex) {
            TargetDefinition target = new TargetDefinition{ChoosingPlayer = PlayerSide.Runner, Min = 0};
            bool isLastTargetList = previousTargets.Count == pickIndex;
            List<CardInstance> validTargetsForThisTargetList = data.GameState.Heap.Where(heapCard => !previousTargets.Any(pt => pt.Info.Title == heapCard.Info.Title)).ToList();
            if (validTargetsForThisTargetList.Any() & isLastTargetList) {
                target.Max = 1;
                target.ValidTargets = validTargetsForThisTargetList;
            } else {
                target.Max = 0;
                target.ValidTargets = new List<CardInstance>();
            }
            return target;
        }
    }
    
    
}
