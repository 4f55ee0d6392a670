/*
 * Requires a double additional cost to play. The play ability gains the Corporation 6 credits and
 * draws 2 cards. A second instruction then has the Corporation pick one card from Archives'
 * discard, which is moved to HQ.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class CorporateHospitality : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // Targets_CorpPicksOneOf wraps the instruction that follows the gain-and-draw step,
            // and the chained Effects reads the pick through GetTarget.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddPlayAbility().Instruction()
                                                                           .Effects(data => new RulesEffect[]
                                                                           {
                                                                               new GainCreditsEffect(PlayerSide.Corporation, 6),
                                                                               new DrawCardsEffect(PlayerSide.Corporation, 2)
                                                                           })
                                                                           .Instruction(),
                                               data => data.GameState.Archives.Discard)
                                   .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.HQ,
                                                                        false));
        }
    }
}
