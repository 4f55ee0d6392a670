/*
 * On encounter, the Runner picks between taking a tag and ending the run. Power counters from a
 * successful trace fund a paid ability that gives a tag.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class DataRaven : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnEncounter).Instruction().Options(PlayerSide.Runner)
                .Option("Take 1 tag")
                .Instruction().Effects(data => new TagsEffect(1))
                .Option("End the run")
                .Instruction().Effects(data => new EndTheRunEffect());
            AddPaidAbility(Costs.ONE_POWER_COUNTER).Description("Give the Runner 1 tag.").Instruction()
                .Effects(data => new TagsEffect(1));
            // The counter lands on this card itself, which is the supply ONE_POWER_COUNTER draws
            // from.
            AddSubroutineAbility("Trace(3) – If successful, place 1 power counter on Data Raven.").Instruction_Trace(3, data => new MoveCounterEffect(1, CounterType.Power, null, data.SourceCard));
        }
    }
}
