/*
 * While active, adds a 3-credit additional cost to steal any agenda and makes the Runner lose 3
 * credits on each OnOtherScored trigger.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
    class MagistrateRevontulet : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility((card) => new AddAdditionalCostState(ExtraCostToStealAgenda));

            AddTriggeredAbility(EventTrigger.OnOtherScored).Instruction()
                .Effects((data) => new LoseCreditsEffect(PlayerSide.Runner, 3));
        }

        /// <summary>
        /// Returns null, meaning no extra cost, for a missing card or any type other than Agenda.
        /// </summary>
        AdditionalCost? ExtraCostToStealAgenda(AddAdditionalCostState.PredicateData pData)
        {
            AdditionalCost? addStealCost = null;
            if (pData.CardToModify != null && pData.CardToModify.Info.Type == CardType.Agenda)
            {
                addStealCost = new AdditionalCost($"As an additional cost to steal an agenda, the Runner must pay {3}{Strings.CreditSymbol}.", SpendingType.Steal, Costs.FromCredits(3));
            }
            return addStealCost;
        }
    }
}
