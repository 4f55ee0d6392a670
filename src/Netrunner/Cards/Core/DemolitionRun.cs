/*
 * The play ability runs HQ or R&D. A cost-free access ability then lets the Runner trash the card
 * being accessed.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class DemolitionRun : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction_RunHQorRnD();

            // The null check keeps this usable only while a card is actually being accessed.
            AddPaidAbility(Costs.NONE)
                .AbilityCondition(data => data.GameState.AccessedCard != null)
                .Access()
                .Instruction()
                .Effects(data => new TrashEffect(data.GameState.AccessedCard));
        }
    }
}
