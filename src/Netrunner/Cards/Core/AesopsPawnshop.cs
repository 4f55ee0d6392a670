/*
 * At the start of each Runner turn, optionally lets the Runner trash one of their other installed
 * cards to gain 3 credits.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class AesopsPawnshop : CardRules
    {
        public override void OnInstantiate()
        {
            // The selection takes the Rig minus this card, so the Pawnshop can never trash itself
            // to pay.
            var oldest = Costs.EffectCost.Trash(1, ecc => ecc.GameState.Rig.FindAll(ci => ci != ecc.SourceCard),"Trash one of your other installed cards");
            // This condition mirrors the cost's selection, so the prompt is only offered when
            // another card is installed, and IfPaid makes the credits depend on the trash actually
            // being paid.
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).Optional().AbilityCondition(data => data.GameState.Rig.Any(card => card != data.SourceCard))
                .Instruction_NestedEffectCost(oldest)
                .IfPaid().Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 3));
        }
    }
}
