/*
 * After the Runner passes unrezzed ice, the Runner may trash this card; the Corp then gets
 * resolution-time actions to rez that ice or pass priority.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.Spin
{
    public class FalseEcho : CardRules
    {
        public override void OnInstantiate()
        {
            // The stored "rezzed_ice" flag routes control: a rez action jumps to "end", while
            // passing priority goes to the "bounce" label, which moves the passed ice to HQ.
            CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(EventTrigger.OnIcePassed).Optional().AbilityCondition(data => data.TriggerParameters.SubjectCard.CardState == CardState.Unrezzed),
                data => Costs.TRASH).IfPaid().Instruction()
                .ResolutionTimeActions(PlayerSide.Corporation, data => new AvailableAction[] { new AvailableAction() { Type = PlayerActionType.Rez, Card1 = data.TriggerParameters.SubjectCard },
                    new AvailableAction() { Type = PlayerActionType.PassPriority } }).OnRta((data, aa) => data.Store("rezzed_ice", aa.Type != PlayerActionType.PassPriority)).Goto(data => data.Retrieve<bool>("rezzed_ice") ? "end" : "bounce")
                .Instruction().Label("bounce").Effects(data => new MoveCardsEffect(data.TriggerParameters.SubjectCard, CardInstanceZoneType.HQ, false));
        }
    }
}
