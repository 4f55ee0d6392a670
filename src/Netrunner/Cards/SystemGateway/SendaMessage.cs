/*
 * When this agenda is scored or stolen, the Corp may rez unrezzed ice while ignoring all costs.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Agenda
    public class SendaMessage : CardRules
    {
        public override void OnInstantiate()
        {
            // The condition drops the ability when no ice is unrezzed. Rez actions are built at
            // resolution time, one per unrezzed ice, and each has IgnoreAllCosts set.
            AddTriggeredAbility( EventTrigger.OnScore, EventTrigger.OnStolen ).Optional()
                .AbilityCondition( data => data.GameState.GetUnrezzedIce().Count > 0 )
                .Instruction().ResolutionTimeActions(
                    data => data.GameState.GetUnrezzedIce()
                        .Select( ci => new AvailableAction
                        {
                            Type = PlayerActionType.Rez,
                            Card1 = ci,
                            IgnoreAllCosts = true,
                        } ).ToArray() );
        }
    }
}
