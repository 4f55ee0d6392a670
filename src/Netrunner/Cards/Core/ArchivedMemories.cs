/*
 * Corp event that moves one card of the Corporation's choosing from the Archives discard into HQ.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class ArchivedMemories : CardRules
    {
        public override void OnInstantiate()
        {
            // Playable only while the discard holds at least one card, so the target choice is
            // never empty.
            AddPlayCondition(data => data.GameState.Archives.Discard.Any());

            AddPlayAbility().Instruction().Targets_CorpPicksOneOf(data => data.GameState.Archives.Discard)
                .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.HQ));
        }
    }
}
