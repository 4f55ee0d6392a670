/*
 * Runs HQ, and after a successful run it may replace the breach: the runner pays X credits, the
 * corp loses X, and then the runner takes 1 tag.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Vamp : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility()
                .Instruction_RunHQ();
            
            // The trigger listens to every successful run, so the HQ check keeps the replacement
            // from applying to runs on other servers.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition(dtData => dtData.GameState.CurrentServer is HQ)
                .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }

        private Ability BreachReplacementGenerator()
        {
            // The XCredits condition always returns true, so it accepts whatever X the runner
            // chooses; for example, paying 4 makes the corp lose 4. The tag instruction comes
            // after the cost-and-effect pair within the same replacement.
            return CreateBreachReplacementTrigger()
                .Optional()
                .Instructions_NestedCost_Effect(dtData => new Costs{XCredits = ctx => true},
                    dtData => new LoseCreditsEffect(PlayerSide.Corporation, dtData.X))
                .Instruction().Effects(dtData => new TagsEffect(1));
        }
    }
}
