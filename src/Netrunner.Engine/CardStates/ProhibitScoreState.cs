using System;

namespace Netrunner.Engine
{
    public class ProhibitScoreState : StateEffect
    {
        Func<PredicateData, bool> mProhibitPredicate;
        public ProhibitScoreState(Func<PredicateData, bool> prohibitPredicate)
        {
            mProhibitPredicate = prohibitPredicate;
        }

        public override bool ProhibitScore(CardInstance cardToScore)
        {
            PredicateData pData = new PredicateData()
            {
                CardToScore = cardToScore,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState
            };

            return mProhibitPredicate(pData);
        }

        public class PredicateData
        {
            public CardInstance CardToScore;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }
}
