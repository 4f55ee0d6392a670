/*
 * Loads 3 power counters on rez and is trashed when they run out. Each Corporation turn begins by
 * removing a tag and a bad publicity. Each turn ends by giving both back and removing one counter,
 * so the third turn end trashes it.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.VantagePoint
{
    class NihiloAgent : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCounters(EventTrigger.OnRez, 3, CounterType.Power);
            WhenCountersEmpty_Trash(CounterType.Power);

            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).Instruction().Effects((data) =>
                new RulesEffect[]
                {
                    new RemoveTagEffect(1),                    
                    new LoseBadPublicityEffect(1),
                });

            AddTriggeredAbility(EventTrigger.OnCorpTurnEnd).Instruction().Effects((data) => 
                new RulesEffect[]
                {
                    new TagsEffect(1),
                    new BadPublicityEffect(1),                    
                    new MoveCounterEffect(1, CounterType.Power, data.SourceCard, null),
                });
        }
    }
}
