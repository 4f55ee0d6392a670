/*
 * Discounts its own cost by one per installed icebreaker, so three installed means 3 less, while
 * other cards get 0. Also breaks Barrier subroutines and pumps for the encounter.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation
{
    public class Principia : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility_AlwaysActive(card => new ModifyCardCostState(pd => pd.CardSource == pd.CardToModify ? -pd.GameState.InstalledIcebreakers().Count : 0));
            StandardIcebreakingAbility(1, 1, Subtype.Barrier);
            StandardPumpAbility(2, 2, RulesScope.Encounter);
        }
    }
}
