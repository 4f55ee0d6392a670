/*
 * Gives an agenda a permanent modifier that subtracts 1 point only from this card and only while
 * it is in the Runner's score pile, otherwise 0.
 */
using Netrunner.Engine;
using Newtonsoft.Json;

namespace Netrunner.Cards.DataAndDestiny
{
    public class GlobalFoodInitiative : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility_AlwaysActive(card => 
                new ModifyAgendaPointState(pData => pData.CardSource == pData.CardToModify 
                    && pData.CardToModify.Zone == CardInstanceZoneType.RunnerScorePile ? -1 : 0));
        }

      
    }
}
