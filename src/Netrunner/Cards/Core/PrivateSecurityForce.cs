/*
 * Builds an independent one-click paid ability doing 1 meat damage. A static state grants it only
 * when the candidate is the target and the Runner is tagged.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class PrivateSecurityForce : CardRules
    {
        public override void OnInstantiate()
        {
            var pa = CardDefinitionUtilities.Instruction_Damage(CreateIndependentPaidAbility(Costs.ONE_CLICK).Description("Do 1 meat damage."), 1, DamageType.Meat);
            AddStaticAbility(card => { return new GrantAbilityRulesState(pa, card, pd => { return pd.Target == pd.Candidate && pd.GameState.IsRunnerTagged(); }); });
        }
    }
}
