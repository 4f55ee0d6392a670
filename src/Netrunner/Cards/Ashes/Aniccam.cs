/*
 * Defines card rules that add one memory unit as a static ability and draw the Runner one card
 * when another card is trashed.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Aniccam : CardRules
    {

        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(1));
            // Fires only when the trashed card is an event and the turn history holds no
            // TrashRecord whose trashed card is an event.
            AddTriggeredAbility(new[]{EventTrigger.OnOtherTrashed}).TriggerCondition(data =>
                data.TriggerParameters.SubjectCard.Info.Type == CardType.Event && data.GameState.TurnHistory.None<TrashRecord>(tr => tr.TrashedCard.Info.Type == CardType.Event)).Instruction().Effects(
                data => new DrawCardsEffect(PlayerSide.Runner, 1)
            );
        }
    }
}
