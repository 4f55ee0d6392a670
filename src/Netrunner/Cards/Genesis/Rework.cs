/*
 * The Corporation picks one card from HQ, and it is shuffled into R&D.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Rework : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().Targets_CorpPicksOneOf(data => data.GameState.HQ.Hand).Effects(data => new ShuffleCardsIntoZoneEffect(data.GetTarget(), CardInstanceZoneType.RnD));
        }
    }
}
