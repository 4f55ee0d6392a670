using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class Alpha : CardRules
    {
        public override void OnInstantiate()
        {
            //  Only on the outermost piece of ice of the server: Break 1 subroutine for 1[Credits].
            StandardIcebreakingAbility(1, 1).AbilityCondition((data) => data.GameState.EncounteredIce == data.GameState.CurrentServer.Ice.Last());
            //  +1 strength for the remainder of the encounter.
            StandardPumpAbility(1, 1, RulesScope.Encounter);
        }
    }
}
