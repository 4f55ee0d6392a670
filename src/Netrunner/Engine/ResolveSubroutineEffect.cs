namespace Netrunner.Engine
{
    public class ResolveSubroutineEffect : RulesEffect
    {
        private Ability mSubroutineAbility;
        private CardInstance mSourceCard;

        public ResolveSubroutineEffect(Ability subroutineAbility, CardInstance sourceCard)
        {
            mSubroutineAbility = subroutineAbility;
            mSourceCard = sourceCard;
        }

        /// <summary>
        /// Hands resolution to the timing engine, using the subroutine and card captured at
        /// construction.
        /// </summary>
        public override void OnActivate()
        {
            mGameSession.TimingEngine.ResolveSubroutine(mSubroutineAbility, mSourceCard);
        }
    }
}
