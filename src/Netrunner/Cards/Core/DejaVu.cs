/*
 * Defines a play ability with two chained target steps over the heap. The Runner first picks
 * exactly one card, then may pick a second card that must be a virus. Both selections are moved to
 * the grip.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class DejaVu : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction()
            .Targets(
                new System.Func<AbilityInvocationData, List<CardInstance>, TargetDefinition>[]
                {
                    (data, _) => new TargetDefinition()
                                 {
                                     ChoosingPlayer = PlayerSide.Runner,
                                     Min = 1,
                                     Max = 1,
                                     ValidTargets = data.GameState.Heap
                                 },
                    (data, previousTargets) =>
                    {
                        // Min 0 makes the second pick skippable even when one is allowed.
                        var def = new TargetDefinition()
                        {
                            ChoosingPlayer = PlayerSide.Runner,
                            Min = 0,
                        };

                        // The first pick is still in the heap, so it is counted here. If the first
                        // pick is a virus and a second virus is in the heap, the count is 2, which
                        // is greater than 1, so Max is 1. If the first pick is the only virus, the
                        // count is 1 and Max is 0.
                        def.Max = previousTargets[0].GetFinalSubtypes().Contains(Subtype.Virus)
                                  && data.GameState.Heap.Count(ci => ci.GetFinalSubtypes()
                                                                         .Contains(Subtype.Virus)) > 1
                                      ? 1
                                      : 0;
                        // Excludes the first pick so the same card cannot be chosen twice.
                        def.ValidTargets = data.GameState.Heap.Where(ci => !previousTargets.Contains(ci))
                                               .Where(ci => ci.GetFinalSubtypes().Contains(Subtype.Virus))
                                               .ToList();

                        return def;
                    }
                })
            .Effects(data => new MoveCardsEffect(data.GetTargetList(0)
                                                     .Concat(data
                                                                 .GetTargetList(1))
                                                     .ToList(),
                                                 CardInstanceZoneType.Grip));
        }
    }
}
