/*
 * Installs with two virus counters and, once per turn after a successful run on a central server,
 * lets the runner spend one to swap an ice protecting that server with another installed ice.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Cordyceps : CardRules
    {
        public override void OnInstantiate()
        {

            // These two counters are what the swap ability below pays with.
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnInstall), CounterType.Virus, 2);
            // The ability is optional and its cost nested, so targets are chosen only if a counter
            // was paid. The second target list excludes the first pick through
            // previousTargets.Single(), so an ice never swaps with itself.
            CardDefinitionUtilities.Instruction_NestedCost(CardDefinitionUtilities.OncePerTurn(AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(
                       data => data.GameState.CurrentServer is CentralServer
                       )).Optional(), data => new Costs { VirusCounters = 1 })
                .IfPaid().Instruction().Targets(
                (data, previousTargets) => new TargetDefinition() { ChoosingPlayer = PlayerSide.Runner, Min = 1, Max = 1, ValidTargets = data.GameState.CurrentServer.Ice },
                (data, previousTargets) => new TargetDefinition() { ChoosingPlayer = PlayerSide.Runner, Min = 1, Max = 1, ValidTargets = data.GameState.GetInstalledCorpCards().Where(c => c.IsIce && c != previousTargets.Single()).ToList() })
                .Effects(data => new SwapCardLocationsEffect(data.GetTarget(0), data.GetTarget(1)));  
        }
    }
}
