/*
 * Gains a power counter when rezzed and whenever another agenda whose last server was this card's
 * server is scored or stolen. During a run, spending one counter lets the Corporation reveal a
 * card from HQ. For the rest of that run, the Runner cannot steal any card with that title or
 * trash Corporation cards with it.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
    public class PerfectRecall : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(new[] { EventTrigger.OnRez }), CounterType.Power, 1);
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(new[] { EventTrigger.OnOtherScored, EventTrigger.OnOtherStolen })
                .TriggerCondition(data => data.TriggerParameters.OriginalCard.LastServer == data.SourceCard.Server), CounterType.Power, 1);

            Ability activatedAbility = AddPaidAbility(Costs.ONE_POWER_COUNTER)
                .Description("Reveal 1 card in HQ. The Runner cannot steal or trash copies of that card for the remainder of this run. " +
                "Use this ability only during a run.");

            CardDefinitionUtilities.Targets_CorpPicksOneOf(
                activatedAbility.AbilityCondition(data => data.GameState.RunState != RunState.None)
                .Instruction(), data => data.GameState.HQ.Hand)
            .Effects(data =>
            {
                CardInstance revealed = data.GetTarget();
                // The title is captured once, so both run-scoped predicates compare titles rather
                // than the revealed instance and so match every copy.
                string title = revealed.Info.Title;
                return new RulesEffect[] 
                {
                    new RevealEffect(PlayerSide.Runner, revealed),
                    new StateCreationEffect(new CannotStealState(pData => pData.CardToSteal.Info.Title == title), RulesScope.Run),
                    new StateCreationEffect(new CannotTrashState(pData => pData.CardToTrash.Info.Side == PlayerSide.Corporation && pData.CardToTrash.Info.Title == title), RulesScope.Run)
                };
            });
        }
    }
}
