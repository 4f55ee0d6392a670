/*
 * Defines a Corp operation that can be played only while the Runner is tagged. Its play ability
 * makes the Corp choose exactly one of two modes: give 1 tag, or remove a chosen number of tags
 * and drain the Runner. The second mode is a chain of instructions that pass results through the
 * resolution history. Tags actually removed set the Runner's loss, and credits actually lost set
 * the Corp's gain.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Elevation;

public class BiggerPicture : CardRules
{
    public override void OnInstantiate()
    {
        AddPlayCondition(data => data.GameState.IsRunnerTagged());
        AddPlayAbility()
            .Instruction()
            .Modes()
            .SelectionCount(1)
            .Mode("Give the Runner 1 tag.")
            .Instruction()
                .Effects(data => new TagsEffect(1))
            .Mode("Remove any number of tags. The Runner loses 5{credit} for each tag removed this way. Gain credits equal to the number of credits the Runner lost.")
            .Instruction()
                .Choice(data => new NumericDecisionRequest
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    Minimum = 0,
                    Maximum = data.GameState.Tags
                })
                .Effects(data =>
                {
                    // A choice of zero produces no effect, so no tag record is written and the
                    // loss works out to 0 × 5 = 0.
                    if (data.GetNumericChoice() <= 0)
                    {
                        return null;
                    }
                    return new RemoveTagEffect(data.GetNumericChoice());
                })
            .Instruction()
                .Effects(data => new LoseCreditsEffect(PlayerSide.Runner, GetTagsRemoved(data) * 5))
            .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, GetCreditsLost(data)));
    }

    private static int GetTagsRemoved(AbilityInvocationData data)
    {
        // Sums the recorded removals rather than the chosen number, so if 3 were chosen but only 2
        // removed, the Runner loses 10.
        return data.ResolutionHistory.OfType<TagsRemovedRecord>().Sum(tr => tr.TagsRemoved);
    }

    private static int GetCreditsLost(AbilityInvocationData data)
    {
        return data.ResolutionHistory.OfType<LoseCreditsRecord>().Sum(tr => tr.AmountLost);
    }
}
