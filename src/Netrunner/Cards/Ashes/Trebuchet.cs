/*
 * Sets up an illicit ice with a bad-publicity rule and two subroutines. The first lets the Corp
 * pick one card from the Runner's rig and trash it. The second runs a trace at base strength 6. On
 * success it creates two run-scoped states: one blocks every steal, and one blocks trashing any
 * Corporation-side card.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Trebuchet : CardRules
    {

        public override void OnInstantiate()
        {
            IllicitICE_BadPublicity();

            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility().Description("Trash 1 installed Runner card.").Instruction(), 
                                                           data => data.GameState.Rig)
                                   .Effects(data => new TrashEffect(data.GetTarget()));

            CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility("Trace [6]– If successful, the Runner cannot steal or trash Corp cards for the remainder of the run."), 6,
                      data => new RulesEffect[]{new StateCreationEffect(new CannotStealState(pData => { return true; }), RulesScope.Run), 
                                                              new StateCreationEffect(new CannotTrashState(pData => { return pData.CardToTrash.Info.Side == PlayerSide.Corporation; }), RulesScope.Run)});
        }

    }

}
