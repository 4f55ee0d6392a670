/*
 * A play ability runs any server; during that run, the encountered sentry is trashed when a break
 * leaves all its subroutines broken.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.OrderAndChaos
{
    public class Forked : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction_RunAnyServer();

            // The history check fails if an all-subroutines-broken record for a sentry is newer
            // than the latest run start, so this fires for at most the first fully broken sentry
            // of each run.
            AddTriggeredAbility(EventTrigger.OnSubroutineBroken)
                .TriggerCondition_RunIsFromThisCard()
                .TriggerCondition(data => data.GameState.TurnHistory.None<AllSubroutinesBrokenRecord>(asbr => asbr.Ice.GetFinalSubtypes().Contains(Subtype.Sentry) && asbr.Timestamp > data.GameState.TurnHistory.OfType<RunStartRecord>().Last().Timestamp) 
                    && data.GameState.AllSubroutinesBroken() && data.GameState.EncounteredIce.GetFinalSubtypes().Contains(Subtype.Sentry))
                .Instruction()
                .Effects(dtData => new TrashEffect(dtData.GameState.GetEncounteredIce()));
        }
    }
}
