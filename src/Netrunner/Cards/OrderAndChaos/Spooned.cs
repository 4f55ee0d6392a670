/*
 * A play ability runs any server; during that run, the encountered code gate is trashed when a
 * break leaves all its subroutines broken.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.OrderAndChaos
{
    public class Spooned : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction_RunAnyServer();

            // The history check fails if an all-subroutines-broken record for a code gate is newer
            // than the latest run start, so this fires for at most the first fully broken code
            // gate of each run.
            AddTriggeredAbility(EventTrigger.OnSubroutineBroken)
                .TriggerCondition_RunIsFromThisCard()
                .TriggerCondition(data => data.GameState.TurnHistory.None<AllSubroutinesBrokenRecord>(asbr => asbr.Ice.GetFinalSubtypes().Contains(Subtype.CodeGate) && asbr.Timestamp > data.GameState.TurnHistory.OfType<RunStartRecord>().Last().Timestamp) 
                    && data.GameState.AllSubroutinesBroken() && data.GameState.EncounteredIce.GetFinalSubtypes().Contains(Subtype.CodeGate))
                .Instruction()
                .Effects(dtData => new TrashEffect(dtData.GameState.GetEncounteredIce()));
        }
    }
}
