/*
 * When another installed card is a virus, the first card of R&D's deck is trashed for the
 * Corporation. With an empty deck the effect is null, so First() is never reached.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class NoiseHackerExtraordinaire : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherInstalled)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.IsVirus)
                .Instruction()
                .Effects(data => data.GameState.RnD.Deck.Any() ? new TrashEffect(data.GameState.RnD.Deck.First(), PlayerSide.Corporation) : null);
        }
    }
}
