/*
 * Removes bad publicity by passing the amount and this effect to the rules interface, with no
 * clamping here.
 */
namespace Netrunner.Engine
{
    public class LoseBadPublicityEffect : RulesEffect
    {
        public LoseBadPublicityEffect( int amount )
        {
            mAmountToLose = amount;
        }

        public override void OnActivate()
        {
            mGameSession.RulesInterface.RemoveBadPublicity(mAmountToLose, this);
        }

        private int mAmountToLose;
    }
}
