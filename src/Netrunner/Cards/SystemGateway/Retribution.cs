/*
 * Playable only while the Runner is tagged. The Corporation picks one program or hardware card in
 * the rig and trashes it.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6159
    public class Retribution : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.IsRunnerTagged());
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddPlayAbility().Instruction(), data => data.GameState.Rig.FindAll(ci => ci.IsProgramOrHardware)).Effects(
                data => new TrashEffect(data.GetTarget())    
            );
        }
    }
}
