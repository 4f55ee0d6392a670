using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Megaprix Qualifier
    /// * Agenda {PointValues 3}
    /// Untranslated text from reference DB:  
    /// DID YOU SCORE ONE?? When  you score this agenda...
    /// If The Corporation or The Runner has 1 or more of these cards in their score area, each of those cards add -1 agenda point to their point total.
    /// </summary>
    public class MegaprixQualifier : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore)
                .TriggerCondition(data =>
                {
                    // Compares titles rather than instances, so any copy in either the Corp's or
                    // the Runner's score area places the counter.
                    return data.GameState.CorpScorePile.Any(ci => ci.Info.Title == "Megaprix Qualifier")
                        || data.GameState.RunnerScorePile.Any(ci => ci.Info.Title == "Megaprix Qualifier");
                })
                .Instruction()
                .Effects(data => new PlaceAgendaCounterEffect(1));
            AddStaticAbility(card => new ModifyAgendaPointState(pData => 
                {
                    bool sourceCardIsPointValueModified = pData.CardSource == pData.CardToModify;
                    bool sourceCardHasAgendaCounters = pData.CardSource.AgendaCounters > 0;

                    // Adds 1 point only to this same card, and only while it holds an agenda
                    // counter; more counters still add just 1.
                    return sourceCardIsPointValueModified && sourceCardHasAgendaCounters ? 1 : 0;
                }));
        }
    }
}
