/*
 * Ice with four subroutines: the Runner loses 2 credits, the Corporation gains 2 credits, 2 net
 * damage, and a draw chosen by the Corporation.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.MidnightSun
{
    public class Vampyronassa : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("The Runner loses 2{credit}.").Instruction().Effects((data) => new LoseCreditsEffect(PlayerSide.Runner, 2));
            AddSubroutineAbility("Gain 2{credit}.").Instruction().Effects((data) => new GainCreditsEffect(PlayerSide.Corporation, 2));
            Subroutine_Damage(2, DamageType.Net, true);
            // The numeric decision allows 0 to 2, so the Corporation may draw none. The chosen
            // value goes straight into DrawCardsEffect, for example 2 draws two cards.
            AddSubroutineAbility("You may draw 1 or 2 cards.").Instruction().Choice((data) => new NumericDecisionRequest() { Minimum = 0, Maximum = 2, DecidingPlayer = PlayerSide.Corporation })
                .Effects((data) => new DrawCardsEffect(PlayerSide.Corporation, data.GetTypedDecision<NumericDecisionResponse>().Value));
        }
    }
}
