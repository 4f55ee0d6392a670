/*
 * Deals 2 meat damage when a successful run ends while the runner is tagged; an untagged runner
 * takes no damage.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class DedicatedResponseTeam : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnSuccessfulRunEnded)
                .TriggerCondition(data => data.GameState.IsRunnerTagged())
                .Instruction()
                .Effects(_ => new DamageEffect(2, DamageType.Meat));
        }
    }
}
