/*
 * The Runner picks one unrezzed piece of ice. The Corporation is then offered two actions: rez
 * that ice or pass. The choice is stored under "rezzed_ice", and a Goto sends resolution to "end"
 * when the ice was rezzed, or to the "trash" instruction otherwise. The flag must be stored in
 * OnRta before the Goto reads it.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class ForgedActivationOrders : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddPlayAbility()
                                                                 .Instruction(),
                                                             data => data.GameState.GetUnrezzedIce())
                .ResolutionTimeActions(PlayerSide.Corporation,
                                       data => new AvailableAction[]
                                               {
                                                   new AvailableAction() { Type = PlayerActionType.Rez, Card1 = data.GetTarget() },
                                                   new AvailableAction() { Type = PlayerActionType.PassPriority }
                                               }
                                      )
                .OnRta((data, aa) =>
                       {
                           // Any action other than passing counts as rezzing. Only Rez and pass
                           // are offered here.
                           data.Store("rezzed_ice", aa.Type != PlayerActionType.PassPriority);
                       }
                      )
                .Goto(data => data.Retrieve<bool>("rezzed_ice")
                                  ? "end"
                                  : "trash")
                .Instruction()
                .Label("trash")
                .Effects(data => new TrashEffect(data.GetTarget()));
        }
    }
}
