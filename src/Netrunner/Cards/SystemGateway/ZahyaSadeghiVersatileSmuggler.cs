/*
 * Once per turn, after a run on R&D or HQ ends, the Runner may gain 1 credit for each
 * CardAccessedRecord logged after the run's timestamp. For example, 3 cards accessed during the
 * run give 3 credits.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6130
    public class ZahyaSadeghiVersatileSmuggler : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.OncePerTurn(AddTriggeredAbility(EventTrigger.OnRunEnded)
            .TriggerCondition(data => data.TriggerParameters.SubjectRun.CurrentTarget is RnD || data.TriggerParameters.SubjectRun.CurrentTarget is HQ)
            .Instruction().Optional().Effects(
                data => new GainCreditsEffect(PlayerSide.Runner, data.GameState.TurnHistory.CountWhere<CardAccessedRecord>(car => car.Timestamp > data.TriggerParameters.SubjectRun.Timestamp))
            ));
        }
    }
}
