/*
 * Saves a named value on a card when activated, with a duration that defaults to RulesScope.None;
 * how long the value lasts is left to the card's own storage.
 */
namespace Netrunner.Engine
{
    public class StoreLocalDataEffect : RulesEffect
    {
        private CardInstance mCard;
        private string mVariableName;
        private object mData;
        private RulesScope mDuration;
        public StoreLocalDataEffect(CardInstance card, string variableName, object data, RulesScope duration = RulesScope.None)
        {
            mCard = card;
            mVariableName = variableName;
            mData = data;
            mDuration = duration;
        }

        public override void OnActivate()
        {
            mCard.StoreLocalData(mVariableName, mData, mDuration);
        }
    }
}
