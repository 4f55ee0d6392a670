/*
 * Adds 1 memory while active; on install it gives 1 tag, but only when the Runner is not already
 * tagged.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.VantagePoint
{
    public class BorrowedGoods : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility((card) => new MemoryModifierState(+1));
            AddTriggeredAbility(EventTrigger.OnInstall).AbilityCondition((data) => !data.GameState.IsRunnerTagged()).Instruction().Effects((data) => new TagsEffect(1));
        }
    }
}
