/*
 * Starts an activation instance of the card's first final paid ability, using a fresh invocation
 * record that holds the card, that ability and the timing engine's current X value.
 */
namespace Netrunner.Engine
{
    public class ActivateFirstAbilityForFreeEffect : RulesEffect
    {
        private readonly CardInstance mCard;

        public ActivateFirstAbilityForFreeEffect(CardInstance card)
        {
            mCard = card;
        }

        public override void OnActivate()
        {
            var abilityActivationData = new AbilityInvocationData(mGameSession.GameState, mGameSession.TimingEngine)
            {
                SourceCard = mCard,
                SourceAbility = mCard.GetFinalPaidAbilities()[0],
                X = mGameSession.TimingEngine.X
            };
            // Index 0 assumes the card has at least one final paid ability.
            mGameSession.TimingEngine.CreatePaidAbilityActivationInstance(mCard.GetFinalPaidAbilities()[0], abilityActivationData);
        }
    }
}
