using Netrunner.Engine;
using Netrunner.Protocol;
 
namespace Netrunner.Cards.HonorAndProfit
{
    /// <summary>
    /// Scoring places 3 agenda counters, and each use spends one. That allows at most 3 net damage
    /// in total, and at most 1 per run.
    /// </summary>
    public class HouseofKnives : CardRules
    {
        public override void OnInstantiate()
        {
            // When scored, place 3 agenda counters on House of Knives.
            AddTriggeredAbility(EventTrigger.OnScore)
                .Instruction()
                .Effects(data => new MoveCounterEffect(3, CounterType.Agenda, null, data.SourceCard));

            // Remove 1 agenda counter: do 1 net damage. Only during a run, and only once per run.
            CardDefinitionUtilities.OncePerRun(CardDefinitionUtilities.OnlyDuringRun(AddPaidAbility(new Costs() { AgendaCounters = 1 }).Description(
                "Do 1 net damage. Use this ability only during a run and only once per run."
            ).Instruction_Damage(1, DamageType.Net)));
        }
    }
 }
