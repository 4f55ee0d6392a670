/*
 * Defines a Corp operation, playable only before any action has finished this turn, that gains 5
 * credits, plus a click when not played from HQ. A one-click paid ability, active while the card
 * is in Archives, offers playing this same card. That play is flagged to remove the card from the
 * game after it resolves. The paid ability is available only when the legal-action check accepts
 * that play.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation;

public class PettyCash : CardRules
{
    public override void OnInstantiate()
    {
        AddPlayCondition(data => data.GameState.TurnHistory.None<ActionFinishedRecord>());
        AddPlayAbility()
            .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 5))
            .Instruction()
                .InstructionCondition(data => data.PlayedFromZone != CardInstanceZoneType.HQ)
                .Effects(data => new GainClicksEffect(PlayerSide.Corporation, 1));
        AddPaidAbility(Costs.ONE_CLICK)
            .Description("Play this operation from Archives. After it resolves, remove it from the game.")
            .AbilityCondition(CanPlayFromArchives)
            .ActiveInZone(CardInstanceZoneType.Archives)
            .Instruction()
                .ResolutionTimeActions(PettyCashRTA);
    }

    private AvailableAction[] PettyCashRTA(AbilityInvocationData data)
    {
        return new[]
        {
            new AvailableAction()
            {
                Type = PlayerActionType.PlayEventOrOp,
                Card1 = data.SourceCard,
                RemoveFromGameAfterResolvingEventOrOp = true
            }
        };
    }

    private bool CanPlayFromArchives(AbilityInvocationData data)
    {
        // Runs the proposed play through the same legal-action processing as a normal play; an
        // empty result makes the paid ability unavailable, so it never offers a play that would be
        // refused.
        var actions = LegalActions.ProcessProposedAction(PlayerSide.Corporation, new AvailableAction()
        {
            Type = PlayerActionType.PlayEventOrOp,
            Card1 = data.SourceCard
        }, data.GameState);
        return actions.Any();
    }
}
