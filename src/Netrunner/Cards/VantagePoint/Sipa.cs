/*
 * An optional trigger on passing ice lets the Runner swap the passed ice with another ice. It
 * requires a WasOutermost full-break record on the passed ice since the latest encounter began. It
 * is refused when any ice passed this turn had such a record dated before its pass. At least 2 ice
 * must exist, and the passed ice is excluded from the targets.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class Sipa : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnIcePassed)
                .Optional()
                .TriggerCondition(data => 
                {
                    var lastIceEncounteredRecord = data.GameState.TurnHistory.LastOfTypeOrNull<IceEncounteredRecord>();
                    // With no encounter recorded this turn the window starts at timestamp 0, so
                    // any matching full-break record this turn counts.
                    ulong encounterStart = (ulong)(lastIceEncounteredRecord != null ? 
                        lastIceEncounteredRecord.Timestamp : 0L);
                    // The record must name this same ice, be flagged WasOutermost and be newer
                    // than the encounter start.
                    if (!data.GameState.TurnHistory.Any<AllSubroutinesBrokenRecord>(r => 
                        r.Ice == data.TriggerParameters.SubjectCard && r.WasOutermost && r.Timestamp > encounterStart))
                        return false;

                    // Scans every pass record this turn and refuses if any has an earlier
                    // WasOutermost full-break record on the same ice.
                    if (data.GameState.TurnHistory.Where<IcePassedRecord>(ipr =>
                        data.GameState.TurnHistory.Any<AllSubroutinesBrokenRecord>(asbr =>
                            asbr.Ice == ipr.Ice && asbr.WasOutermost && asbr.Timestamp < ipr.Timestamp)).Count !=
                            0)
                        return false;
                    return true;
                })
                .AbilityCondition(data => data.GameState.GetAllIce().Count() >= 2)
                .Instruction()
                .Targets_RunnerPicksOneOf(data => data.GameState.GetAllIce().Where(ice => ice != data.TriggerParameters.SubjectCard))
                .Effects(data => new SwapCardLocationsEffect(data.TriggerParameters.SubjectCard, data.GetTarget()));
        }
    }
}
