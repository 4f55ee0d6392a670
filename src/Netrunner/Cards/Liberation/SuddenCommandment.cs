/*
 * The Corporation draws 2 cards, then may play an operation from HQ that lacks the Terminal
 * subtype, or pass. A second play ability, gated by Threat at level 3, offers 1 extra click for 3
 * credits. That offer applies only when this turn's history shows exactly one Mandate operation
 * played.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class SuddenCommandment : CardRules
    {
        public override void OnInstantiate()
        {
            // Terminal operations are filtered out of the offered plays. The pass action is always
            // appended, so the choice list is never empty, even with no eligible operation.
            AddPlayAbility().Instruction().Effects(data =>  new DrawCardsEffect(PlayerSide.Corporation, 2))
                            .Instruction().ResolutionTimeActions(data => data.GameState.HQ.Hand.Where(card => card.Info.Type == CardType.Operation
                                                                                                           && !card.GetFinalSubtypes()
                                                                                                                   .Contains(Subtype.Terminal))
                                                                             .Select(card => new AvailableAction
                                                                             {
                                                                                 Type = PlayerActionType.PlayEventOrOp,
                                                                                 Card1 = card
                                                                             })
                                                                             .Append(new AvailableAction
                                                                             {
                                                                                 Type = PlayerActionType.PassPriority
                                                                             })
                                                                             .ToArray());

            // The condition counts Mandate operation records in this turn's history and requires
            // exactly 1. For example, one Mandate played gives 1 and the cost is offered; two give
            // 2 and it is not.
            CardDefinitionUtilities.Threat(AddPlayAbility(), 3)
                                   .Instruction_NestedCreditCost(3)
                                   .InstructionCondition(data => data.GameState.TurnHistory
                                                                     .CountWhere<EventOpRecord>(eor => eor.EventOpCardInfo.Type ==
                                                                                        CardType.Operation
                                                                                     && eor.EventOpCardInfo.SubTypes
                                                                                        .Contains(Subtype.Mandate)) == 1)
                                   .IfPaid()
                                   .Instruction()
                                   .Effects(data => new GainClicksEffect(PlayerSide.Corporation, 1));
        }
    }
}
