using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class Sharpshooter : CardRules
    {
        public override void OnInstantiate()
        {
            //  Trash: Break 1 Destroyer subroutine.
            StandardIcebreakingAbility(Costs.TRASH, 0, Subtype.Destroyer);
            //  +2 strength for the remainder of the encounter.
            StandardPumpAbility(1, 2, RulesScope.Encounter);
        }
    }
}
