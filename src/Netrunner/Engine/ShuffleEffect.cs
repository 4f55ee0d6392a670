/*
 * Shuffles one card zone by passing it to the rules interface's shuffle call when activated.
 */
namespace Netrunner.Engine
{
    public class ShuffleEffect : RulesEffect
    {
        public ShuffleEffect( CardInstanceZoneType zone )
        {
            mZoneToShuffle = zone;
        }

        public override void OnActivate()
        {
            mGameSession.RulesInterface.Shuffle( mZoneToShuffle );
        }

        private CardInstanceZoneType mZoneToShuffle;
    }
}
