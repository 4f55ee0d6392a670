/*
 * At the start of the runner's turn the card removes itself from the game, the runner picks a
 * server with ice, and the corporation may trash one ice there. The choice is stored under a key
 * that the target step reads back to find the server. If the corporation trashes nothing, the next
 * run gains two extra accesses against HQ or R&D.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class ClimacticShowdown : CardRules
    {
        public override void OnInstantiate()
        {
            // EnabledOptions runs parallel to OptionIds, so servers without ice cannot be picked.
            // Min 0 lets the corporation decline, giving an empty effect list; with no TrashRecord
            // in the resolution history the access bonus, scoped to the run, is then created.
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).Instruction().Effects(data => MoveCardsEffect.CreateRemoveFromGame(data.SourceCard))
                .Instruction().Choice(
                    "ClimacticShowdownChoice",
                    data => new Protocol.SelectServerRequest
                    {
                        DecidingPlayer = PlayerSide.Runner,
                        OptionIds = data.GameState.Servers.Select(s => s.InstanceID).ToList(),
                        EnabledOptions = data.GameState.Servers.Select(s => s.Ice.Count > 0).ToList()
                    })
                .Instruction().Targets(data => new TargetDefinition
                {
                        ChoosingPlayer = PlayerSide.Corporation,
                        Min = 0,
                        Max = 1,
                        ValidTargets = data.GameState.GetServerByID((data.DecisionResponses["ClimacticShowdownChoice"] as Protocol.SelectServerResponse).Choice).Ice
                }).Effects(data => data.GetTargetList().Count == 0 ? new RulesEffect[] {  } :
                new RulesEffect[]
                {
                    new TrashEffect(data.GetTarget(), false)
                        
                })
                .Instruction().InstructionCondition(data => data.ResolutionHistory.None<TrashRecord>())
                .Effects(data => new StateCreationEffect(ModifyAccessAmountState.AgainstHQOrRnD(2), RulesScope.Run));
        }

    }
}
