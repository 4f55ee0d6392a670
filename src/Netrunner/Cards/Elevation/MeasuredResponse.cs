/*
 * Defines a Corp operation playable only after a successful run on the Runner's last turn at
 * threat level 4 or more; the Runner may pay 8 credits, or else takes 4 meat damage.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation;

public class MeasuredResponse : CardRules
{
    public override void OnInstantiate()
    {
        AddPlayCondition(data => data.GameState.LastTurnHistory.SuccessfulRun());
        AddPlayCondition(data => data.GameState.GetThreatLevel() >= 4);
        CardDefinitionUtilities.Instruction_NestedCreditCost(AddPlayAbility(), PlayerSide.Runner, 8)
            .IfNotPaid()
            .Instruction()
                .Effects(data => new DamageEffect(4, DamageType.Meat));
    }
}
