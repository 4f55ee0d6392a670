/*
 * An icebreaker for barriers that earns a power counter each time it fully breaks an ICE, and can
 * spend 3 of them to bypass an encountered barrier.
 */
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Liberation
    {
        //Curupira(Liberation049)
        public class Curupira : CardRules
        {
            public override void OnInstantiate()
            {
                // The encountered card's final subtypes are checked, so a gained Barrier subtype
                // counts; the bypass is optional and needs the 3 counters paid.
                AddTriggeredAbility(EventTrigger.OnOtherEncountered).Optional()
                    .TriggerCondition(data => data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.Barrier))
                    .Instruction_NestedCost(data => new Costs { PowerCounters = 3 }).IfPaid()
                    .Instruction().Effects(dtData => new BypassEffect());

                // A counter is added only when this card fully broke the ICE, not for a partial
                // break.
                AddTriggeredAbility(EventTrigger.OnSubroutineBroken)
                    .TriggerCondition_CardFullyBrokeIce()
                    .Instruction_PlaceCountersOnThis(CounterType.Power, 1);

                // The standard abilities are the main way to break, and they earn the counters for
                // the bypass.
                StandardIcebreakingAbility(1, 1, Subtype.Barrier);
                StandardPumpAbility(1, 1, RulesScope.Encounter);                
            }
        }
    }
}
