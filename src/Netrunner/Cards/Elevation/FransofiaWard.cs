/*
 * Makes every ICE cost 1 more, and lets the Runner trash this card to bypass an encountered card,
 * but only while the Corporation has at least 15 credits.
 */
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Elevation
    {
        /// <summary>Fransofia Ward (Elevation 011)</summary>
        public class FransofiaWard : CardRules
        {
            public override void OnInstantiate()
            {
                // The modifier returns 1 for any card of type ICE and 0 for every other card.
                AddStaticAbility(card => new ModifyCardCostState(pData => pData.CardToModify.Info.Type == CardType.ICE ? 1 : 0));

                // AbilityCondition gates the whole ability, so at 14 Corporation credits it is not
                // offered; when offered, it is optional, and the bypass follows only if the trash
                // cost was paid.
                AddTriggeredAbility(EventTrigger.OnOtherEncountered)
                    .AbilityCondition(data => data.GameState.CorpCredits >= 15)
                    .Optional()
                    .Instruction_NestedCost(data => Costs.TRASH).IfPaid()
                    .Instruction()
                    .Effects(data => new BypassEffect());
            }
        }
    }
}
