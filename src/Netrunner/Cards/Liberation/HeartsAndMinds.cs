/*
 * Gives the corp two optional triggers at the start of its turn. The first moves one advancement
 * counter from any installed corp card or rig card that holds one onto a different advanceable
 * card. The second fires only while this card's server has no ice and puts one advancement counter
 * on an advanceable card the corp picks.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class HeartsAndMinds : CardRules
    {
        public override void OnInstantiate()
        {
            // ConfirmNoRez not happening before start of turn
            ConfirmNoRezBeforeStartOfTurn = true;

            var moveAdvancementInstruction = AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnCorpTurnBegin })
                .Optional().Instruction();
            // The second target list excludes previousTargets.Single(), the card picked first, so
            // the counter cannot be moved back onto the card it came from.
            moveAdvancementInstruction.Targets((data, previousTargets) => new TargetDefinition()
            {
                ChoosingPlayer = PlayerSide.Corporation,
                Min = 1,
                Max = 1,
                ValidTargets = data.GameState.GetInstalledCorpCards().Concat(data.GameState.Rig)
                                  .Where(c => c.AdvancementTokens > 0).ToList(),
            }, (data, previousTargets) => new TargetDefinition()
            {
                ChoosingPlayer = PlayerSide.Corporation,
                Min = 1,
                Max = 1,
                ValidTargets = data.GameState.GetAdvanceableCards().Where(c => c != previousTargets.Single()).ToList(),
            })
            .Effects(data => new MoveCounterEffect(1, CounterType.Advancement,
                data.GetTarget(0), data.GetTarget(1)));

            // This trigger passes null as the counter's source, where the first trigger passes the
            // card the counter leaves.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(
                AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnCorpTurnBegin })
                .TriggerCondition(data => !data.SourceCard.Server.Ice.Any())
                    .Optional().Instruction(),
                data => data.GameState.GetAdvanceableCards())
                    .Effects(data => new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTarget()));
        }
    }
}
