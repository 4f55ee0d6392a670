/*
 * Grants the Runner 1 credit whenever another played card is a run event, but only while this
 * turn's history holds no event-or-operation record with the Run subtype.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.HonorAndProfit
{
    public class KenExpressTenmaDisappearedClone : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherPlayed).TriggerCondition((data) => data.TriggerParameters.SubjectCard.IsRunEvent == true && data.GameState.TurnHistory.None<EventOpRecord>((eor) => eor.EventOpCardInfo.SubTypes.Contains(Subtype.Run))).Instruction().Effects((data) => new GainCreditsEffect(PlayerSide.Runner, 1));
        }
    }
}
