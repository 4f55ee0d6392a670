/*
 * Defines a Corp operation that draws 2 cards, then offers the Corp up to two installs from HQ,
 * one at a time, with a pass option at each step.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation;

public class TopDownSolutions : CardRules
{
    public override void OnInstantiate()
    {
        // Passing on the first offer stores a flag that makes Goto jump to "end", skipping the
        // second offer; installing leaves the label empty and the second offer follows.
        AddPlayAbility()
            .Instruction()
                .Effects(data => new DrawCardsEffect(PlayerSide.Corporation, 2))
            .Instruction()
                .ResolutionTimeActions(InstallUpToOneCardFromHQ)
                .OnRta((data, aa) => data.Store("pass", aa.Type == PlayerActionType.PassPriority))
                .Goto(data => data.Retrieve<bool>("pass") ? "end" : "")
            .Instruction()
                .ResolutionTimeActions(InstallUpToOneCardFromHQ);
    }

    private AvailableAction[] InstallUpToOneCardFromHQ(AbilityInvocationData data)
    {
        // Every HQ card is offered, with no type or server restriction applied here.
        return data.GameState.HQ.Hand
            .Select(ci => new AvailableAction()
            {
                Type = PlayerActionType.InstallCorp,
                Card1 = ci
            }).Append(new AvailableAction()
            {
                Type = PlayerActionType.PassPriority
            }).ToArray();
    }
}
