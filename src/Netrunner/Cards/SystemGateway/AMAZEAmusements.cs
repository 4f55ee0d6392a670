using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.SystemGateway
{
    /// <summary>
    /// AMAZE Amusements
    /// * Code Critic {PointValues 3}
    /// Untranslated text from reference DB:  
    /// After the last run of a turn in which The Corporation scored an agenda, you may pay 2 {credit} to give  
    /// The Corporation 2 tags.
    /// To translate:
    /// After a run ends, if you have stolen an agenda during that run, you may pay 2 {credit} to give The Corporation 2 tags.
    /// </summary>
    public class AMAZEAmusements : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnRunEnded })
                .Persistent()
                .AbilityCondition(data => data.GameState.TurnHistory.Any<AgendaStolenRecord>(asr => asr.Timestamp > data.TriggerParameters.SubjectRun.Timestamp))
                .Instruction()
                .Effects(data => new TagsEffect(2)
                );
        }
    }
}
