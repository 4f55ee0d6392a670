/*
 * Defines an event that costs trashing 3 grip cards as an extra cost and, when played, draws 3
 * cards and gains 3 credits.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Moshing : CardRules
    {
        public override void OnInstantiate()
        {
            // The card being played is removed from the candidate list so it cannot be counted
            // toward its own cost. Three other grip cards must be available.
            AddAdditionalCost("As an additional cost to play this event, trash 3 cards from your grip.", SpendingType.Play, Costs.EffectCost.Trash(3, ecc=> ecc.GameState.GetGripForRevealOrTrash().Where(c => c != ecc.SourceCard).ToList(), "Trash 3 cards from your grip").AsCosts());
            // The draw and the credit gain are listed in one effect array, draw first.
            AddPlayAbility().Instruction().Effects(data => new RulesEffect[]{new DrawCardsEffect(PlayerSide.Runner, 3), new GainCreditsEffect(PlayerSide.Runner, 3)});
        }
    }


}
