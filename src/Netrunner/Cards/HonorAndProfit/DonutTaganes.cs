/*
 * Raises the play cost of every operation and event card by 1 while this card's static state is
 * active; all other card types get a modifier of 0.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.HonorAndProfit
{
    public class DonutTaganes : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility((card) => new DonutTaganesState());
        }

        public class DonutTaganesState: StateEffect
        {
            public override int GetCostModifier(CardInstance context)
            {
                return context.Info.Type == CardType.Operation || context.Info.Type == CardType.Event ? 1 : 0;
            }
        }
    }
}
