/*
 * Wraps a state effect so that, on activation, it receives its scope and the activating ability,
 * then is either attached to one card or registered globally depending on whether a card was
 * given.
 */
namespace Netrunner.Engine
{
    public class StateCreationEffect : RulesEffect
    {
        public StateEffect StateEffect { get; private set; }
        private RulesScope mRulesScope;
        private CardInstance mAttachToCard;

        /// <summary>
        /// A converted copy is pointed at the context's matching card instance; the state effect
        /// itself is not remapped here.
        /// </summary>
        protected override void PostConvert(RulesEffect converted, ConversionContext context)
        {
            (converted as StateCreationEffect).mAttachToCard = context.GetCardInstance(mAttachToCard);
        }

        public static StateCreationEffect CreateStrengthMod(RulesScope scope, int modifier, CardInstance destination)
        {
            return new StateCreationEffect(new StrengthModifierState(modifier), scope, destination);
        }

        public StateCreationEffect(StateEffect stateEffect, RulesScope rulesScope, CardInstance attachToCard = null)
        {
            StateEffect = stateEffect;
            mRulesScope = rulesScope;
            mAttachToCard = attachToCard;
        }

        public override void OnActivate()
        {
            StateEffect.Scope = mRulesScope;
            StateEffect.AbilityActivationSource = AbilitySource;
            // A null card, the constructor default, makes the state effect global.
            if (mAttachToCard != null) mGameSession.RulesInterface.AddStateEffectToCard(StateEffect, mAttachToCard);
            else mGameSession.RulesInterface.RegisterGlobalStateEffect(StateEffect);
        }
    }
}
