/*
 * A static ability adds an extra run cost, which ExtraCostToRun decides per server.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class RuhrValley : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => { return new AddAdditionalCostState(ExtraCostToRun); });
        }

        private AdditionalCost ExtraCostToRun(AddAdditionalCostState.PredicateData pData)
        {
            // Stays null for any server other than this card's own, which adds no cost. On its own
            // server, the Runner must spend one click to run.
            AdditionalCost result = null;
            if (pData.Server == pData.CardSource.Server)
                result = new AdditionalCost("As an additional cost to make a run on this server, the Runner must spend {click}.", SpendingType.Run, Costs.ONE_CLICK);
            return result;
        }
    }
}
