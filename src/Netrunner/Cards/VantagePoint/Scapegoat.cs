/*
 * An operation with two modes, chosen by the Runner: remove 2 bad publicity, or have the Corp pick
 * one card from the rig, move it to the stack and shuffle the stack.
 */
using Netrunner.Engine;
using System.Collections.Generic;

namespace Netrunner.Cards.VantagePoint
{
    public class Scapegoat : CardRules
    {
        public override void OnInstantiate()
        {
            // SelectionCount(1) limits play to one mode; in the second mode the shuffle follows
            // the move, so the moved card's place in the stack is randomized.
            AddPlayAbility()
                .Instruction()
                .Modes(PlayerSide.Runner)
                .SelectionCount(1)
                .Mode("Remove 2 bad publicity")
                .Instruction()
                .Effects(data => new LoseBadPublicityEffect(2))
                .Mode("Shuffle 1 installed Runner card into the stack")
                .Instruction()
                .Targets_CorpPicksOneOf(data => data.GameState.Rig)
                .Effects(data => new RulesEffect[] 
                {
                    new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Stack),
                    new ShuffleEffect(CardInstanceZoneType.Stack)
                });
        }
    }
}
