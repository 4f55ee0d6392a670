/*
 * When an ice is encountered, the runner may pay by removing this card from the game; if paid, a
 * run-scoped strength state is created with EncounteredIce as its card argument.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class DevilCharm : CardRules
    {
        public override void OnInstantiate()
        {
            // The cost's effect list removes effectCostData.SourceCard, so paying it uses up this
            // card.
            var NestedEffectCost = new Costs.EffectCost()
            {
                EffectsFunc = (effectCostData, cards) =>
                    new List<RulesEffect>
                    {
                        MoveCardsEffect.CreateRemoveFromGame(effectCostData.SourceCard)
                    }
            };
            
            AddTriggeredAbility(EventTrigger.OnOtherEncountered)
                .Optional()
                .Instruction_NestedEffectCost(NestedEffectCost).IfPaid()
                .Instruction()
                .Effects(data => new StateCreationEffect(
                    new ModifyCardStrengthState(pData => pData.CardSource == pData.CardToModify
                        ? -6
                        : 0), RulesScope.Run, data.GameState.EncounteredIce));
        }
    }
}
