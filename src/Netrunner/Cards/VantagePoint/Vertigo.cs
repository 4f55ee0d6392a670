/*
 * Defines an ice whose subroutine makes the Runner lose 1 click. When the Runner passes the ice
 * with 0 clicks left, two Run-scoped states are created. They block stealing any card and trashing
 * Corp-side cards for the rest of that run.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
    public class Vertigo : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.TriggerCondition_ThisCard(AddTriggeredAbility(EventTrigger.OnIcePassed))
                .AbilityCondition(data => data.GameState.GetRemainingClicks(PlayerSide.Runner) == 0)
                .Instruction()
                .Effects(data => new RulesEffect[] { new StateCreationEffect(new CannotStealState(pData => true), RulesScope.Run),
                                        new StateCreationEffect(new CannotTrashState(pData => pData.CardToTrash.Info.Side == PlayerSide.Corporation), RulesScope.Run),
                    });

            AddSubroutineAbility("The Runner loses {click}.")
                .Instruction()
                .Effects(data => new LoseClicksEffect(PlayerSide.Runner, 1));
        }
    }
}
