/*
 * Optional on-score ability, offered only while unrezzed ICE exists. It presents a rez action for
 * each unrezzed ICE with all costs ignored, and the list is rebuilt when the actions are
 * requested.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class PriorityRequisition : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore).AbilityCondition(data => { return data.GameState.GetUnrezzedIce().Count() > 0; }).Optional().Instruction().ResolutionTimeActions(data =>
            {
                return data.GameState.GetUnrezzedIce().Select(ci => new AvailableAction {Type = PlayerActionType.Rez, Card1 = ci, IgnoreAllCosts = true}).ToArray();
            });
        }
    }
}
