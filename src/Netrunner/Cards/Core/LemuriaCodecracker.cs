/*
 * A paid ability costing one click and one credit lets the Runner pick one installed Corp card to
 * expose. The ability condition allows it only once turn history shows a successful HQ run.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class LemuriaCodecracker : CardRules
    {
        public override void OnInstantiate()
        {
            var thisAbility = AddPaidAbility(new Costs { Clicks = 1, Credits = 1 }).Description(
                    "Expose 1 card. Use this ability only if you have made a successful run on HQ this turn.");
            thisAbility.AbilityCondition(data => data.GameState.TurnHistory.SuccessfulHQRun()).Instruction().Targets_RunnerPicksOneOf(data => data.GameState.GetInstalledCorpCards()).Effects(data => new ExposeEffect(data.GetTarget()));
        }
    }
}
