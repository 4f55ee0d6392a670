using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class Omega : CardRules
    {
        public override void OnInstantiate()
        {
            //  Only on the innermost piece of ice of the server: Break 1 subroutine for 1[Credits].
            StandardIcebreakingAbility(1, 1).AbilityCondition((data) => data.GameState.EncounteredIce == data.GameState.CurrentServer.Ice.First());
            //  +1 strength for the remainder of the encounter.
            StandardPumpAbility(1, 1, RulesScope.Encounter);
        }
    }
}
