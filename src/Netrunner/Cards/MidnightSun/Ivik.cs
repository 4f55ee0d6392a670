/*
 * Ice whose own cost drops by one for each rezzed installed code gate. It has a 2 net damage
 * subroutine and an end-the-run subroutine.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Ivik : CardRules
    {
        public override void OnInstantiate()
        {
            // Returns 0 for every other card, so only this card's cost changes. Example: two
            // rezzed code gates give -2.
            AddStaticAbility_AlwaysActive(card =>
                new ModifyCardCostState(pData => (pData.CardSource != pData.CardToModify) ? 0 : -pData.GameState.GetInstalledCorpCards().Where(c => c.GetFinalSubtypes().Contains(Subtype.CodeGate) && c.CardState == CardState.Rezzed).Count()));
            Subroutine_Damage(2, DamageType.Net, true);
            Subroutine_EndTheRun();
        }
    }
}
