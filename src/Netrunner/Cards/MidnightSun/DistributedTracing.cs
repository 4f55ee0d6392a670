/*
 * An operation with the AdditionalCost_Double cost that gives 1 tag. It is playable only if the
 * last turn's history holds an AgendaStolenRecord.
 */
using Netrunner.Engine;
using System.Linq;


namespace Netrunner.Cards.MidnightSun;

public class DistributedTracing : CardRules
{
    public override void OnInstantiate()
    {
        AdditionalCost_Double();
        AddPlayCondition(data => data.GameState.LastTurnHistory.Any<AgendaStolenRecord>());
        AddPlayAbility().Instruction().Effects(data => new TagsEffect(1));
    }
}
