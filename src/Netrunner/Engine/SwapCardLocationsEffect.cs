namespace Netrunner.Engine
{
    public class SwapCardLocationsEffect : RulesEffect
    {
        public SwapCardLocationsEffect( CardInstance a, CardInstance b )
        {
            mCardA = a;
            mCardiB = b;
        }

        public override void OnActivate()
        {
            mGameSession.RulesInterface.SwapCardLocations( mCardA, mCardiB );
        }

        private CardInstance mCardA;
        private CardInstance mCardiB;
    }
}
