/*
 * An operation with the AdditionalCost_Triple cost. The Corp trashes any number of its installed
 * cards, from none to all. The Runner then gets one tag per TrashRecord made during the
 * resolution, so trashing 3 cards gives 3 tags and trashing none gives 0.
 */
using Netrunner.Engine;


namespace Netrunner.Cards.MidnightSun;

public class MutuallyAssuredDestruction : CardRules
{
    public override void OnInstantiate()
    {
        AdditionalCost_Triple();
        AddPlayAbility()
            .Instruction().Targets(data =>
                new TargetDefinition()
                {
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 0,
                    Max = data.GameState.GetInstalledCorpCards().Count,
                    ValidTargets = data.GameState.GetInstalledCorpCards()
                }).Effects(data => new TrashEffect(data.GetTargetList()))
            .Instruction().Effects(
                data => new TagsEffect(data.ResolutionHistory.CountWhere<TrashRecord>())
            );
    }
}
