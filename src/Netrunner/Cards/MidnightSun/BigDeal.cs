/*
 * Has the Corp pick one installed card and move 4 advancement counters onto it. The Corp is then
 * offered a choice between scoring that card and passing. Last, the operation goes to the Corp
 * exile zone instead of the discard.
 */
using Netrunner.Engine;


namespace Netrunner.Cards.MidnightSun;

public class BigDeal : CardRules
{
    public override void OnInstantiate()
    {
        CardDefinitionUtilities.Targets_CorpPicksOneOf(
            AddPlayAbility().Instruction(),
            data => data.GameState.GetInstalledCorpCards()
        ).Effects(
            data => new MoveCounterEffect(4, CounterType.Advancement, null, data.GetTarget())
        ).Instruction().ResolutionTimeActions(
            data => new AvailableAction[]
            {
                new() { Type = PlayerActionType.Score, Card1 = data.GetTarget() },
                new() { Type = PlayerActionType.PassPriority },
            }
        ).Instruction().Effects(
            data => new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.CorpExile)
        );
    }
}
