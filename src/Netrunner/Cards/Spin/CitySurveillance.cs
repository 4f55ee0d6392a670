/*
 * At each Runner turn start, a nested 1-credit Runner cost is set against an effect giving 1 tag.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class CitySurveillance : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;
            CardDefinitionUtilities.Instructions_NestedNegateCreditCost_Effect(AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin), PlayerSide.Runner, 1, (data) => new TagsEffect(1));
        }
    }
}
