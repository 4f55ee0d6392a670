/*
 * Gives 1 memory and grants the runner 1 click when a run event is played and TurnHistory has no
 * EventOpRecord whose card info has the Run subtype.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Swift : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(1));

            AddTriggeredAbility(EventTrigger.OnOtherPlayed)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.IsRunEvent &&
                                          data.GameState.TurnHistory.None<EventOpRecord>(eor =>
                                              eor.EventOpCardInfo.SubTypes.Contains(Subtype.Run)))
                .Instruction()
                .Effects(data => new GainClicksEffect(PlayerSide.Runner, 1));
        }
    }
}
