/*
 * Gives 1 memory and a trash-cost change of -1 that ignores its input. It also gains the runner 1
 * credit when the trashed card is the accessed card.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Demolisher : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(1));

            AddStaticAbility(card => new ModifyTrashCostState(pData => -1));

            // The credit is paid only while TurnHistory has no TrashRecord with reason Access.
            AddTriggeredAbility(EventTrigger.OnOtherTrashed)
                .TriggerCondition(data => data.TriggerParameters.OriginalCard == data.GameState.AccessedCard &&
                                          data.GameState.TurnHistory.None<TrashRecord>(tr => tr.Reason == TrashReason.Access))
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 1));
        }
    }
}
