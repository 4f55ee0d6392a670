/*
 * Defines a Corp operation with three ordered steps. The Corp picks one HQ card and every other HQ
 * card is revealed, the Corp gains 7 credits, then it may install one HQ card into a remote
 * server.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation;

public class PeerReview : CardRules
{
    public override void OnInstantiate()
    {
        CardDefinitionUtilities.Targets_CorpPicksOneOf(AddPlayAbility().Instruction(), data => data.GameState.HQ.Hand)
            .Effects(data => new RevealEffect(PlayerSide.Corporation, 
                data.GameState.HQ.Hand.Where(c => c != data.GetTarget()).ToList()))
            .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 7))
            .Instruction()
                .ResolutionTimeActions(InstallFromHQToRemoteRoot);
    }

    private AvailableAction[] InstallFromHQToRemoteRoot(AbilityInvocationData data)
    {
        // Only cards that can sit in a server root are offered, and the three central servers are
        // prohibited so the install lands in a remote; the appended pass keeps the install
        // optional.
        return data.GameState.HQ.Hand.Where(c => c.CanBeInRoot).Select(ci => new AvailableAction()
        {
            Type = PlayerActionType.InstallCorp,
            Card1 = ci,
            ProhibitedServers = new List<Server>() {data.GameState.RnD, data.GameState.HQ, data.GameState.Archives}
        }).Append(new AvailableAction()
        {
            Type = PlayerActionType.PassPriority
        }).ToArray();
    }
}
