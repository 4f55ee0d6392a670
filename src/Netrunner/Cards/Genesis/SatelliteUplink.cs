/*
 * Lets the runner choose one or two unrezzed installed corp cards and expose them.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class SatelliteUplink : CardRules
    {
        public override void OnInstantiate()
        {
            // Rezzed cards are filtered out before targeting; Min=1 and Max=2 bound the choice,
            // and all chosen cards go to a single expose effect.
            AddPlayAbility().Instruction().Targets(data => new TargetDefinition { ChoosingPlayer = PlayerSide.Runner, Min=1, Max=2, ValidTargets = data.GameState.GetInstalledCorpCards().Where(ci => ci.CardState == CardState.Unrezzed).ToList() })
                .Effects(data => new ExposeEffect(data.GetTargetList()));
        }
    }
}
