/*
 * Adds 1 base link. Trashing it lets the Runner pick an icebreaker in the rig, which gets +2
 * strength until the end of the turn.
 */
using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.Genesis
{
    public class TheHelpfulAI : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => { return new BaseLinkModifierStateEffect(1); });
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddPaidAbility(Costs.TRASH).Instruction(), data => { return data.GameState.Rig.Where(ci => ci.GetFinalSubtypes().Contains(Subtype.Icebreaker)); })
                .Effects(data => { return StateCreationEffect.CreateStrengthMod(RulesScope.Turn, 2, data.GetTarget()); });
        }
    }
}
