/*
 * Defines a Runner event that moves the grip and the heap into the stack, shuffles the stack and
 * draws 5 cards. It then removes itself from the game.
 */
using System.Collections;
using System.Collections.Generic;
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class LevyARLabAccess : CardRules
        {
            public override void OnInstantiate()
            {
                CardDefinitionUtilities.Instruction_DrawCards(AddPlayAbility()
                    .Instruction()
                    .Effects((data) => new RulesEffect[]
                    {
                        new MoveCardsEffect(data.GameState.GetGripForRevealOrTrash(), CardInstanceZoneType.Stack),
                        new MoveCardsEffect(data.GameState.Heap.ToList(), CardInstanceZoneType.Stack),
                        new ShuffleEffect(CardInstanceZoneType.Stack)
                    }), PlayerSide.Runner, 5)
                    .Instruction().Effects((data) => MoveCardsEffect.CreateRemoveFromGame(data.SourceCard));
            }
        }
    }
}
