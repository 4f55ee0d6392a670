/*
 * Starts a search of one player's zone for up to a maximum number of cards matching a filter, by
 * passing the collected parameters to the rules interface.
 */
namespace Netrunner.Engine
{
    public class SearchEffect : RulesEffect
    {
        /// <summary>
        /// Filters get the ability's invocation data alongside the card being tested.
        /// </summary>
        public delegate bool SearchFilterFuncType(AbilityInvocationData data, CardInstance card);

        public class SearchParams
        {
            public PlayerSide SearchPlayer;
            public int MaxCardsToFind;
            public CardInstanceZoneType SearchZone;
            public SearchFilterFuncType FilterFunc;
            /// <summary>
            /// The constructor leaves SearchBaseline at its default of 0.
            /// </summary>
            public int SearchBaseline;
        }

        private SearchParams mSearchParams;

        public SearchEffect(PlayerSide searchPlayer, int maxCardsToFind, CardInstanceZoneType searchZone, SearchFilterFuncType filterFunc)
        {
            mSearchParams = new SearchParams
            {
                MaxCardsToFind = maxCardsToFind,
                FilterFunc = filterFunc,
                SearchPlayer = searchPlayer,
                SearchZone = searchZone
            };
        }

        public override void OnActivate()
        {
            mGameSession.RulesInterface.StartSearch(mSearchParams);
        }
    }
}
