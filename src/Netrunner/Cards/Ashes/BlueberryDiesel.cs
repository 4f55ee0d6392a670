/*
 * Play ability that shows the runner the top two stack cards, lets them move at most one of those
 * to the heap, and then draws two cards.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class BlueberryDiesel : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_DrawCards(
                CardDefinitionUtilities.Targets_RunnerPicksUpToOneOf(
                    AddPlayAbility().Instruction()
                        .Effects(data => new LookAtCardEffect(data.GameState.StackTop(2), PlayerSide.Runner, false))
                        .Instruction(),
                    data => data.GameState.StackTop(2))
                        .Effects(data => { var target = data.GetTargetOrNull();
                            return target != null ? new MoveCardsEffect(target, CardInstanceZoneType.Heap, false) : null;}), PlayerSide.Runner, 2);
        }
    }
}
