/*
 * Adds 1 to the modified cost of any ICE and 0 to other cards.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Xanadu : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => { return new ModifyCardCostState(pData => { return pData.CardToModify.IsIce ? 1 : 0; }); });
        }
    }
}
