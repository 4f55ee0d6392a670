/*
 * Gives a 1-credit discount on the first hardware, or Job or Connection resource, installed in a
 * turn. The cost modifier checks the turn history for an earlier install of any qualifying card
 * and only discounts when none is found.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Markone
{
    public class AzMcCaffreyMechanicalProdigy : CardRules
    {

        public override void OnInstantiate()
        {
            AddStaticAbility((card) => new ModifyCardCostState((pData) =>
            {
                if (IsJobConnectionOrHardware(pData.CardToModify))
                {
                    // For example, the first qualifying hardware of a turn costs 1 less, but once
                    // any such card appears in the turn's install records, later ones cost full
                    // price.
                    return pData.GameState.TurnHistory.None<InstallRecord>(ir => IsJobConnectionOrHardware(ir.InstalledCard)) ? -1 : 0;
                }
                else
                {
                    return 0;
                }
            }
            ));
        }

        private bool IsJobConnectionOrHardware(CardInstance cardToModify)
        {
            if (cardToModify.Info.Type == CardType.Hardware)
            {
                return true;
            }
            else if (cardToModify.Info.Type == CardType.Resource)
            {
                // Uses the final subtypes, so subtypes added or removed by other effects count; a
                // resource with neither subtype gets no discount.
                if (cardToModify.GetFinalSubtypes().Any(st => st == Subtype.Job || st == Subtype.Connection))
                {
                    return true;
                }
            }

            return false;
        }

    }

}
