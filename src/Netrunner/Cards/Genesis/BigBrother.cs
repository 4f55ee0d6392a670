/*
 * Play ability that gives the Runner two tags, allowed only while the game state reports the
 * Runner as already tagged.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class BigBrother : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.IsRunnerTagged());
            AddPlayAbility().Instruction().Effects(data => new TagsEffect(2));
        }
    }
}
