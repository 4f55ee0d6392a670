/*
 * At the start of each Corp turn, the Corporation picks one of two modes, and in each mode the
 * second step depends on the first. In the first mode, the Corporation trashes a chosen HQ card,
 * then gains 2 credits and draws 1 card. In the second mode, the Corporation turns a facedown
 * Archives card faceup. Then, if that target was set, it puts one advancement counter on an
 * installed Corp card, chosen as target group 1.
 */
using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class CohortGuidanceProgram : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;

            // SelectionCount(1) allows one mode per trigger. The "if you do" check for the bonus
            // looks for a TrashRecord in the resolution history, not at the chosen target.
            CardDefinitionUtilities.Instruction_DrawCards(CardDefinitionUtilities.Targets_CorpPicksOneOf(AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).Instruction().Modes().SelectionCount(1)
                .Mode("Trash 1 card from HQ. If you do, gain 2[credit] and draw 1 card.").Instruction(),
                (data) => data.GameState.HQ.Hand).Effects((data) => new TrashEffect(data.GetTarget())),
                PlayerSide.Corporation, 1)
                .InstructionCondition((data) => data.ResolutionHistory.Any<TrashRecord>())
                .Effects((data) => new RulesEffect[] { new GainCreditsEffect(PlayerSide.Corporation, 2),
                                                         new DrawCardsEffect(PlayerSide.Corporation, 1) })

                .Mode("Turn 1 facedown card in Archives faceup. If you do, place 1 advancement counter on an installed card.")
               .Instruction().Targets((data) => new TargetDefinition { GroupIndex = 0, ChoosingPlayer = PlayerSide.Corporation, Min = 1, Max = 1,
                                                                     ValidTargets = data.GameState.Archives.Discard.Where( (card) => card.CardState == CardState.FaceDown).ToList() })
                .Effects((data) => new TurnFaceUpEffect(data.GetTarget()))
                .Instruction().InstructionCondition((data) => data.GetTargetOrNull() != null)
                .Targets((data) => new TargetDefinition
                {
                    GroupIndex = 1,
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 1,
                    Max = 1,
                    ValidTargets = data.GameState.GetInstalledCorpCards().ToList()
                })
                .Effects((data) => new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTarget(1)));
        }
    }
}
