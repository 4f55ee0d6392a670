/*
 * Sets up a Corp identity with a triggered ability and a paid ability. The trigger gives 1 credit
 * when the Corp reveals cards, but only while the turn history holds no Corp-instigated reveal
 * record. The paid ability costs one click and lets the Corp choose between revealing a random
 * grip card and the top card of the stack.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Markone
{

    public class HyoubuInstituteAbsoluteClarity : CardRules
    {

        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnCardsRevealed)
                .TriggerCondition(data => data.TriggerParameters.EffectSource.Instigator == PlayerSide.Corporation)
                .TriggerCondition(data => data.GameState.TurnHistory.None<CardsRevealedRecord>(rr => rr.Instigator == PlayerSide.Corporation))
                .Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 1));

            AddPaidAbility(Costs.ONE_CLICK).Description("Reveal a card from the grip at random or the top card of the stack.")
                                           .AbilityCondition(data => data.GameState.GripCountForRevealOrTrash > 0 || data.GameState.Stack.Count > 0)
                                           .Instruction().Options().Option("Reveal a card from the grip at random")
                                           .Instruction().Effects(data => new RevealEffect(PlayerSide.Corporation, data.GameState.GetRandomCardsFromGripUnmodified(1))).Option("Reveal a card from the top card of the stack")
                                           .Instruction().Effects(data => new RevealEffect(PlayerSide.Corporation, data.GameState.StackTop(1)));
                                           
        }

    }

}
