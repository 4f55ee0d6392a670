/*
 * Three one-shot effects: one registers an instant replacement effect with the timing engine, one
 * sets the skip-discard flag, and one picks the marked server if none is marked yet.
 */
namespace Netrunner.Engine
{
    public class CreateInstantReplacementEffectEffect : RulesEffect
    {
        public ReplacementEffect NewReplacementEffect;
        public override void OnActivate() 
        {
            // The replacement effect is stamped with the ability and card that produced this
            // effect before the timing engine receives it.
            NewReplacementEffect.SourceAbility = AbilitySource.Ability;
            NewReplacementEffect.SourceCard = AbilitySource.Data.SourceCard;
            mGameSession.TimingEngine.AddInstantReplacementEffect(NewReplacementEffect);
        }
    }

    public class SkipDiscardThisTurnEffect : RulesEffect
    {
        public override void OnActivate()
        {
            mGameSession.TimingEngine.SkipDiscard = true;
        }
    }

    public class IdentifyMarkEffect : RulesEffect
    {
        public override void OnActivate()
        {
            // Once a server is marked, later activations leave both the mark and the log
            // untouched.
            if (mGameSession.GameState.MarkedServer == null){
                if (mGameSession.OverridenNextRandomMark == null)
                {
                    Server[] servers = { mGameSession.GameState.Archives, mGameSession.GameState.RnD, mGameSession.GameState.HQ };
                    // Next(3) yields 0, 1 or 2, which picks Archives, R&D or HQ in the order of
                    // the array above.
                    int r = mGameSession.GameState.RNG.Next(3);
                    mGameSession.GameState.MarkedServer = servers[r];
                }
                else
                {
                    mGameSession.GameState.MarkedServer = mGameSession.OverridenNextRandomMark;
                    mGameSession.OverridenNextRandomMark = null; // we only want it to be used once
                }
                mGameSession.PlayerLog.MarkIdentified(Instigator, mGameSession.GameState.MarkedServer, this);
            }
        }
    }
}
