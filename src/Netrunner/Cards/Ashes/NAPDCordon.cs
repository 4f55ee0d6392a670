/*
 * Defines a card, playable only while no lockdown is active, that adds a static state charging
 * extra credits to steal agendas.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class NAPDCordon : CardRules
    {
        public override void OnInstantiate()
        {
        	// Plays requires that no effects using that name are currently active.
            PlayRestriction_NoActiveLockdown();

            AddStaticAbility(card => new AddAdditionalCostState(ExtraCostToStealAgenda));
        }

        /// <summary>
        /// The cost is 4 plus 2 per advancement token, so an agenda with 3 tokens costs 10 credits.
        /// Non-agenda or null cards get a null cost.
        /// </summary>
        private AdditionalCost ExtraCostToStealAgenda(AddAdditionalCostState.PredicateData pData)
        {
            AdditionalCost ac = null;
            if(pData.CardToModify != null && pData.CardToModify.Info.Type == CardType.Agenda)
            {
                var cost = 4 + 2 * pData.CardToModify.AdvancementTokens;
                ac = new AdditionalCost($"As an additional cost to steal an agenda, the Runner must pay {cost}{Strings.CreditSymbol} for each advancement token on that agenda.", 
                    SpendingType.Steal, Costs.FromCredits(cost));
            }
            return ac;
        }
    }
}
