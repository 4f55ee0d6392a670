using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.HonorAndProfit
{
    public class OracleMay : CardRules
    {
        public override void OnInstantiate()
        {
            // Once per turn, 1 <click>: Name a card type. Reveal the top card of your stack. If the revealed card is of the named type, draw it and gain 2 <credits>. Otherwise, trash it.
            CardDefinitionUtilities.OncePerTurn(AddPaidAbility(Costs.ONE_CLICK).Description("Name a card type. Reveal the top card of your stack. If the revealed card is of the named type, draw it and gain 2{credit}. Otherwise, trash it.").AbilityCondition((data) => data.GameState.Stack.Any()))
                .Instruction().Choice("CardType", (data) => new ChooseCardTypeRequest())
                .Effects((data) => data.GetTypedDecision<ChooseCardTypeResponse>("CardType").Choice == data.GameState.Stack[0].Info.Type ? new RulesEffect[] { new DrawCardsEffect(PlayerSide.Runner, 1), new GainCreditsEffect(PlayerSide.Runner, 2) } : new RulesEffect[] {new TrashEffect(data.GameState.Stack[0], false)});
        }
    }
}
