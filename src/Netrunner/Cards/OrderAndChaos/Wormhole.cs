/*
 * An advanceable card whose always-active state lowers only its own costs, by 3 per advancement
 * token; 2 tokens give -6, and other cards get 0.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.OrderAndChaos
{
    public class Wormhole : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();
            AddStaticAbility_AlwaysActive(card => new WormholeState());
        }

        public class WormholeState : StateEffect
        {
            public override int GetCostModifier(CardInstance context)
            {
                return Owner == context ? (-3)*Owner.AdvancementTokens : 0;
            }
        }
    }
}
