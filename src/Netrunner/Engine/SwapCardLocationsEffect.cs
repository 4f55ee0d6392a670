/*
 * Swaps where two cards sit by handing both to the rules interface when activated. The two cards
 * are passed in the order they were given.
 */
namespace Netrunner.Engine
{
    public class SwapCardLocationsEffect : RulesEffect
    {
        public SwapCardLocationsEffect( CardInstance a, CardInstance b )
        {
            mCardA = a;
            mCardB = b;
        }

        public override void OnActivate()
        {
            mGameSession.RulesInterface.SwapCardLocations( mCardA, mCardB );
        }

        private CardInstance mCardA;
        private CardInstance mCardB;
    }
}
