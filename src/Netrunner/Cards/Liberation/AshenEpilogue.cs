/*
 * Builds a one-shot play ability that moves the grip and heap into the stack and shuffles it,
 * removes the top 5 stack cards from the game, draws 5 cards, and finally removes this card itself
 * from the game.
 */
using Netrunner.Cards.Liberation;
using Netrunner.Engine;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class AshenEpilogue : CardRules
    {
        public override void OnInstantiate()
        {
            // The draw helper receives the builder already holding the remove-top-5 instruction,
            // and the self-removal instruction is chained onto the builder it returns.
            CardDefinitionUtilities.Instruction_DrawCards(AddPlayAbility().Instruction()
                .Effects(data =>
                new RulesEffect[]{
                    new MoveCardsEffect(data.GameState.GetGripForRevealOrTrash(), CardInstanceZoneType.Stack),
                    new MoveCardsEffect(data.GameState.Heap.ToList(), CardInstanceZoneType.Stack),
                    new ShuffleEffect(CardInstanceZoneType.Stack)
                })
                .Instruction().Effects(data => MoveCardsEffect.CreateRemoveFromGame(data.GameState.StackTop(5))), PlayerSide.Runner, 5)
                .Instruction().Effects(data => MoveCardsEffect.CreateRemoveFromGame(data.SourceCard));
        }
    }

}
