/*
 * On score, places agenda counters for advancements beyond 3; each counter can be spent to move a
 * card from Archives to HQ.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class ProjectVitruvius : CardRules
    {
        public override void OnInstantiate()
        {
            // Max clamps the count at zero: 5 advancement tokens give 2 counters, while 3 or fewer
            // give 0.
            AddTriggeredAbility(EventTrigger.OnScore)
                .Instruction()
                .Effects(data => new PlaceAgendaCounterEffect(
                    System.Math.Max(0, data.TriggerParameters.OriginalCard.AdvancementTokens - 3)));


            Ability ability = AddPaidAbility(new Costs { AgendaCounters = 1 })
                .Description("Add one card from Archives to HQ.")
                .Instruction();

            // The corp picks the card from the Archives discard list; the cost removes one agenda
            // counter per use.
            ability.Targets_CorpPicksOneOf(data => data.GameState.Archives.Discard)
                .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.HQ, false));
        }
    }
}
