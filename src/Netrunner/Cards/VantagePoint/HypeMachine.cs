/*
 * Costs 6 less when TurnHistory holds an agenda stolen or agenda scored record for this turn;
 * either record suffices, and other cards get 0. Trashing it lets the Corporation place one
 * advancement counter on an advanceable card in the root of this card's server.
 */
using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class HypeMachine: CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility_AlwaysActive(card => new ModifyCardCostState(pData => 
            {
                if (pData.CardToModify != pData.CardSource)
                {
                    return 0;
                }

                if (pData.GameState.TurnHistory.Any<AgendaStolenRecord>() || pData.GameState.TurnHistory.Any<AgendaScoredRecord>())
                {
                    return -6;
                }

                return 0;
            }));

            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddPaidAbility(Costs.TRASH).Description("Place 1 advancement counter on a card you can advance in the root of this server.")
            .Instruction(), data => data.SourceCard.Server.Root.Where(ci => ci.GetFinalCanBeAdvanced()))
            .Effects(data => new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTarget()));
        }
    }
}
