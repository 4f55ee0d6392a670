/*
 * Adds a subroutine to a piece of ice when activated, either ahead of its existing subroutines or
 * as a new one, depending on the flag given at construction.
 */
namespace Netrunner.Engine
{
    public class GrantSubroutineEffect : RulesEffect
    {
        private Ability mSubToGrant;
        private CardInstance mIceToReceiveSub;
        private bool mInsertAtStart;

        public GrantSubroutineEffect(CardInstance iceToReceiveSub, Ability subroutine, bool insertAtStart = false)
        {
            mSubToGrant = subroutine;
            mIceToReceiveSub = iceToReceiveSub;
            mInsertAtStart = insertAtStart;
        }
        
        public override void OnActivate()
        {
            // insertAtStart defaults to false, so unless asked otherwise the subroutine goes
            // through GrantSubroutine_New.
            if (mInsertAtStart) mIceToReceiveSub.GrantSubroutine_Before(mSubToGrant);
            else mIceToReceiveSub.GrantSubroutine_New(mSubToGrant);
        }
    }
}
