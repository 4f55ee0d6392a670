/*
 * When scored, this card gains one agenda counter. When a run begins, the Corporation may spend
 * that counter to store the run's server and rez 0 to 2 unrezzed ice on it. A delayed trigger for
 * the turn then derezzes exactly two rezzed ice on the stored server when the Runner's or the
 * Corp's turn ends.
 */
using Netrunner.Engine;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class LightningLaboratory : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnScore), CounterType.Agenda, 1);

            // The server is stored in OnBegin so that the delayed trigger, which fires at turn
            // end, still knows which server to act on.
            CardDefinitionUtilities.Targets_PlayerChoosesMinToMaxFromList(CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(EventTrigger.OnRunBegin).Optional(),
                (data) => new Costs { AgendaCounters = 1 })
                .IfPaid().Instruction().OnBegin((data) => data.Store("server", data.GameState.CurrentServer)),
                PlayerSide.Corporation, 0, 2,
                (data) => data.GameState.GetUnrezzedIce().Where((ice) => ice.Server == data.GameState.CurrentServer))
                .Effects((data) =>
                {
                    List<RulesEffect> effects = data.GetTargetList().Select(t => new RezEffect(t)).Cast<RulesEffect>().ToList();
                    effects.Add(new SpawnDelayedTriggerEffect(RulesScope.Turn, data, CreateAbility));
                    return effects.ToArray();
                });
        }

        /// <summary>
        /// This builds the delayed trigger. It reads "server" from DelayedTriggerCreationData,
        /// which is the data passed to SpawnDelayedTriggerEffect.
        /// </summary>
        Ability CreateAbility()
        {
            return CardDefinitionUtilities.Targets_PlayerChoosesMinToMaxFromList(CreateDelayedTrigger(EventTrigger.OnRunnerTurnEnd, EventTrigger.OnCorpTurnEnd).Instruction(),
                PlayerSide.Corporation, 2, 2, (data) => data.GameState.GetRezzedIce().Where((ice) => ice.Server == data.SourceAbility.DelayedTriggerCreationData.Retrieve<Server>("server")))
                .Effects((data) => data.GetTargetList().Select(t => new DerezEffect(t)).Cast<RulesEffect>().ToArray());
        }
    }
}
