using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
    public class Reverb : CardRules
    {
        //Reverb: “Reverbl costs w less for each unrezzed piece of ice (other than reverb).
        public override void OnInstantiate()
        {
            // Only Reverb's own cost changes; other cards get 0. With three unrezzed ice including
            // Reverb, Reverb costs 2 less.
            AddStaticAbility_AlwaysActive( _ => new ModifyCardCostState (pData => pData.CardSource != pData.CardToModify ? 0 : -pData.GameState.GetUnrezzedIce().Count(ci => ci != pData.CardSource) ) );

            Subroutine_EndTheRun();
            Subroutine_EndTheRun();
        }
    }
}
