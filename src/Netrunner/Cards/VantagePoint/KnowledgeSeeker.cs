/*
 * Defines an ice with three subroutines: place a virus counter on itself, let the Corp reorder the
 * top 4 cards of R&D, and end the run. The counter subroutine feeds an encounter-end trigger. Once
 * the card holds 3 or more virus counters, that trigger purges virus counters and derezzes this
 * card, so the counter count restarts.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
    public class KnowledgeSeeker : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnEncounterEnd)
                .AbilityCondition(data => data.SourceCard.VirusCounters >= 3)
                .Instruction()
                .Effects(data => new RulesEffect[] {
                     new PurgeVirusCountersEffect(),
                     new DerezEffect(data.SourceCard)
                     });

            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddSubroutineAbility("Place 1 virus counter on this ice."), CounterType.Virus, 1);

            // The Corp's decision comes back as an OrderCardsResponse holding ordered instance
            // IDs. These are mapped back to card instances before ReorderRnDEffect applies the new
            // order.
            AddSubroutineAbility("Look at the top 4 cards of R&D and arrange them in any order.")
                .Instruction()
                .Choice(data => new OrderCardsRequest { DecidingPlayer = PlayerSide.Corporation, CardIds = data.GameState.RnDTop(4).Select(ci=> ci.InstanceID).ToList() } )
                .Effects(data => new ReorderRnDEffect (data.GameState.GetInstanceListFromIds(data.GetTypedDecision<OrderCardsResponse>().OrderedCardIds) ) );

            

            Subroutine_EndTheRun();

        }

    }
}
