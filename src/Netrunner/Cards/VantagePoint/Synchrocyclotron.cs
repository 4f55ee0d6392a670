/*
 * Makes the first operation with the Double subtype each turn cost one click less. All other cards
 * get a modifier of 0.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
    class Synchrocyclotron : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility((card) => new ModifyCardClickCostState((pData) => IsFirstDoubleOperationPlayedThisTurn(pData) ? -1 : 0));
        }

        bool IsFirstDoubleOperationPlayedThisTurn(ModifyCardClickCostState.PredicateData pData)
        {
            if (pData.CardToModify.Info.Type != CardType.Operation)
            {
                return false;
            }
            if (!pData.CardToModify.GetFinalSubtypes().Contains(Subtype.Double))
            {
                return false;
            }
            // Any double operation already recorded this turn turns the discount off, so the first
            // one gets -1 and later ones get 0.
            if (pData.GameState.TurnHistory.CountWhere<EventOpRecord>((eor) => 
                eor.EventOpCardInfo.Type == CardType.Operation && 
                eor.EventOpCardInfo.SubTypes.Contains(Subtype.Double)) > 0)
            {
                return false;
            }
            return true;
        }
    }
}
