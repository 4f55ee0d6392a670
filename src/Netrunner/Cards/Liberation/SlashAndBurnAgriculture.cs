/*
 * This card is usable from HQ. For one click, one credit and trashing this card, the Corporation
 * puts two advancement counters on one card that can be advanced.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class SlashAndBurnAgriculture : CardRules
    {
        public override void OnInstantiate()
        {
            Ability ab = AddPaidAbility(new Costs { Clicks = 1, Credits = 1, TrashThis = true}).ActiveInZone(CardInstanceZoneType.HQ)
                .Instruction();

            CardDefinitionUtilities.Targets_CorpPicksOneOf(ab, (data) => data.GameState.GetAdvanceableCards())
                .Effects((data) => new MoveCounterEffect(2, CounterType.Advancement, null, data.GetTarget()));
        }
    }
}
