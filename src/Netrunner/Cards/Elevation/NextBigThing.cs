/*
 * Puts 1 agenda counter on this card when it is scored or stolen. A paid ability, active only in
 * the Runner's score pile, costs one click and one agenda counter. It makes the Corporation draw 4
 * cards, then lets it choose zero up to all HQ cards to return to R&D.
 */
using Netrunner.Engine;
using System;

namespace Netrunner.Cards.Elevation
{
    public class NextBigThing : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(
                AddTriggeredAbility(new[] { EventTrigger.OnScore, EventTrigger.OnStolen }), CounterType.Agenda, 1);

            // Effects run in array order: the chosen cards move to R&D first and R&D is then
            // shuffled, so an empty choice still shuffles.
            CardDefinitionUtilities.Instruction_DrawCards(AddPaidAbility(new Costs {Clicks = 1, AgendaCounters = 1})
                .Description("Draw 4 cards. Shuffle any number of cards from HQ into R&D.")
                .ActiveInZone(CardInstanceZoneType.RunnerScorePile), PlayerSide.Corporation, 4).Instruction()
                .Targets(data => new TargetDefinition
                    {
                        ChoosingPlayer = PlayerSide.Corporation,
                        Min = 0,
                        Max = data.GameState.HQ.Hand.Count,
                        ValidTargets = data.GameState.HQ.Hand
                    })
                .Effects(data => new RulesEffect[] { 
                    new MoveCardsEffect(data.GetTargetList(), CardInstanceZoneType.RnD, false),
                    new ShuffleEffect(CardInstanceZoneType.RnD) });
        }
    }
}
