/*
 * Static strength modifier: +1 for cards that are both bioroid and ice, and 0 for everything else.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class HaasBioroidStrongerTogether : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new ModifyCardStrengthState(pData => (!pData.CardToModify.IsBioroid || !pData.CardToModify.IsIce) ? 0 : 1));
        }
    }
}
