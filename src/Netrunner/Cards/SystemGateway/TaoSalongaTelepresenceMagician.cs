/*
 * After another card is scored or stolen, the Runner may pick exactly two pieces of ice and swap
 * their locations. This requires at least two ice in play.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Linq;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6160
    public class TaoSalongaTelepresenceMagician : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherScored, EventTrigger.OnOtherStolen)
            .AbilityCondition(data => data.GameState.GetAllIce().Count() >= 2)
            .Instruction().Optional().Targets(data => new TargetDefinition() { ChoosingPlayer = PlayerSide.Runner, Min = 2, Max = 2, ValidTargets = data.GameState.GetAllIce() })
            .Effects(data =>
            {
                // Min and Max are both 2, so the target list always holds exactly two entries.
                var targets = data.GetTargetList();
                return new SwapCardLocationsEffect(targets[0], targets[1]);
            });
        }
    }
}
