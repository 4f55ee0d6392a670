/*
 * Defines a Corp card that can be advanced only while it is itself unrezzed. Once per turn it can
 * spend a click and one advancement token to gain 2 clicks.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class HaasArcologyAI : CardRules
        {
            public override void OnInstantiate()
            {
                ConfirmNoRezBeforeStartOfTurn = true;
                // The predicate requires both that the card being advanced is this card and that
                // it is unrezzed, so it makes no other card advanceable.
                AddStaticAbility_AlwaysActive((card) => new CanBeAdvancedState(
                    (pData) => pData.CardToAdvance.CardState == CardState.Unrezzed && pData.CardToAdvance == pData.CardSource));
                var ability = AddPaidAbility(new Costs()
                {
                    Clicks = 1,
                    AdvancementTokens = 1
                })
                    .Description("Gain 2 clicks.")
                    .Instruction();
                CardDefinitionUtilities.OncePerTurn(ability.Effects((data) => new GainClicksEffect(PlayerSide.Corporation, 2)));
            }
        }
    }
}
