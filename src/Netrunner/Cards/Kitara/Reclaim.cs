/*
 * A paid ability costing a click, trashing this card and trashing a grip card lets the runner
 * install a program, hardware or virtual resource from the heap at its normal cost. ManualNCIGS
 * enables the ability only when at least one such heap card can be paid for. ModdedRTA then offers
 * an install action for each matching heap card plus a pass.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Kitara
{
    public class Reclaim : CardRules
    {
        public override void OnInstantiate()
        {
            bool ManualNCIGS(AbilityInvocationData data)
            {
                // Uses the same filter as ModdedRTA; if the two drift apart, the ability could be
                // enabled by a card that is never offered.
                return data.GameState.Heap.Where(ci => ci.IsProgramOrHardware || (ci.Info.Type == CardType.Resource && ci.GetFinalSubtypes().Contains(Subtype.Virtual)))
                    .Any(c =>
                    {
                        Costs ourCost = data.GameState.GetInstallRunnerCardCost(c);
                        return data.GameState.CanPayCosts(c, ourCost, SpendingType.Install, PlayerSide.Runner);
                    });
            }

            // Offers every matching heap card, affordable or not, with no cost modifier, so the
            // install is paid at full price; the pass action lets the runner decline.
            AvailableAction[] ModdedRTA(AbilityInvocationData data)
            {
                return data.GameState.Heap.Where(ci => ci.IsProgramOrHardware || (ci.Info.Type == CardType.Resource && ci.GetFinalSubtypes().Contains(Subtype.Virtual)))
                    .Select(ci => new AvailableAction
                    {
                        Type = PlayerActionType.InstallRunner,
                        Card1 = ci
                    })
                    .Append(new AvailableAction
                    {
                        Type = PlayerActionType.PassPriority
                    }).ToArray();
            }

            AddPaidAbility(new Costs()
            {
                Clicks = 1,
                TrashThis = true,
                EffectCosts = Costs.EffectCost.Trash(1, gs => gs.GetGripForRevealOrTrash(), "Trash a card from your grip").AsList()
            })
                .Description("Install a program, piece of hardware, or virtual resource from your heap, paying its install cost")
                .AbilityCondition(ManualNCIGS)
                .Instruction()
                .ResolutionTimeActions(ModdedRTA, null);

                
        }
    }
}
