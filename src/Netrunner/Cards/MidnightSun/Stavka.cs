/*
 * On rez, if the Corporation has another installed card, it may trash one of those cards. If it
 * does, this ice gets +5 strength for the rest of the run.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Stavka : CardRules
    {
        public override void OnInstantiate()
        {
            // Both the AbilityCondition and the trash candidate list exclude the source card, so
            // this ice cannot trash itself to pay.
            var instr = CardDefinitionUtilities.Instruction_NestedEffectCost(AddTriggeredAbility(EventTrigger.OnRez).Optional()
                .AbilityCondition(data => data.GameState.GetInstalledCorpCards().Any(card => card != data.SourceCard)),
                Costs.EffectCost.Trash(1, ecc => ecc.GameState.GetInstalledCorpCards().FindAll(ci => ci != ecc.SourceCard), "Trash 1 of your other installed cards")
            ).IfPaid().Instruction();
            instr.Effects(data => StateCreationEffect.CreateStrengthMod(RulesScope.Run, 5, data.SourceCard));
        }
    }
}
