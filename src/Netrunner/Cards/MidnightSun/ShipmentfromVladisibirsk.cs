/*
 * Playable only when there are at least 2 tags. The Corp chooses exactly 4 targets among
 * advanceable cards, with duplicates allowed, and each choice adds 1 advancement counter.
 */
using Netrunner.Engine;
using System.Linq;


namespace Netrunner.Cards.MidnightSun;

public class ShipmentfromVladisibirsk : CardRules
{
    public override void OnInstantiate()
    {
        AddPlayCondition(data => data.GameState.Tags >= 2);
        AddPlayAbility()
            .Instruction().Targets(data => new TargetDefinition()
            {
                ChoosingPlayer = PlayerSide.Corporation,
                Min = 4,
                Max = 4,
                ValidTargets = data.GameState.GetAdvanceableCards(),
                AllowDuplicates = true
            }).Effects(data => 
                {
                    // Duplicates stack. Choosing card A three times and card B once puts 3
                    // counters on A and 1 on B.
                    return data.GetTargetList()
                        .Select(t => new MoveCounterEffect(1, CounterType.Advancement, null, t))
                        .ToArray();
                });
    }
}
