/*
 * When scored, this card gives one tag and then starts a psi game. If the bids differ, it deals 1
 * core damage; if they match, it deals 1 net damage.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class SeeHowTheyRun : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore)
                .Instruction().Effects((data) => new TagsEffect(1))
                .Instruction().Effects((data) => new PsiEffect());

            CardDefinitionUtilities.Instruction_Damage(TriggeredAbility_ThisCard_PsiDifferent(), 1, DamageType.Core, true);
            CardDefinitionUtilities.Instruction_Damage(TriggeredAbility_ThisCard_PsiSame(), 1, DamageType.Net, true);
        }
    }
}
