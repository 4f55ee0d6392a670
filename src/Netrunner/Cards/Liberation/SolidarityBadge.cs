/*
 * Defines a card that gains 1 power counter when the Runner trashes a Corp card. This happens only
 * if the turn history holds no earlier Corp-card trash attributed to the Runner. At the start of
 * each Runner turn, the Runner may spend one counter to either draw 1 card or remove 1 tag.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Liberation
{
    public class SolidarityBadge : CardRules
    {
        /// <summary>
        /// In the turn-start choice, the remove-tag option is enabled only when Tags is above 0, so
        /// with no tags only the draw can be picked. Choice index 0 draws and any other index
        /// removes a tag.
        /// </summary>
        public override void OnInstantiate()
        {
            // Whenever the Runner trashes a corp card (if the runner trashed no other corp cards this turn): Place 1 power counter on this card.
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(
                AddTriggeredAbility(new []{EventTrigger.OnOtherTrashed})
                    .TriggerCondition(data => data.TriggerParameters.OriginalCard.Info.Side == PlayerSide.Corporation)
                    .TriggerCondition(data => data.TriggerParameters.IsTrashBySide(PlayerSide.Runner))
                    .TriggerCondition(data => data.GameState.TurnHistory.None<TrashRecord>(CorpCardTrashedByRunner)),
                CounterType.Power,
                1);
            // Predicate for the history check. A record counts only if the trashed card belongs to
            // the Corp and the trash is attributed to the Runner, so Corp cards trashed by the
            // Corp do not block the counter.
            bool CorpCardTrashedByRunner(TrashRecord record)
                            => record.TrashedCard.Info.Side == PlayerSide.Corporation
                            && record.IsAttributedToPlayer(PlayerSide.Runner);
            
            // OPTIONAL 1PC At the start of the Runner's turn, pay 1 power counter: Draw one card or remove 1 tag.
            CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(new []{EventTrigger.OnRunnerTurnBegin})
                                        .Optional(),
                                        costsFunc: data => Costs.ONE_POWER_COUNTER)
                                    .IfPaid()
                                .Instruction()
                                    .Choice(dtData =>
                                        new Protocol.SelectSimpleOptionRequest() {
                                            DecidingPlayer = PlayerSide.Runner,
                                            Minimum = 1,
                                            Maximum = 1,
                                            Options = new() {"Draw 1 card.", "Remove 1 tag."}, 
                                            EnabledOptions = new() {true, dtData.GameState.Tags > 0 }
                                        })
                                    .Effects(data => data.GetSimpleOptionChoice()  == 0 ? new []{new DrawCardsEffect(PlayerSide.Runner, 1)} : new RulesEffect[] { new RemoveTagEffect(1)} );
        }
    }
}
