/*
 * Gives the Runner a bigger starting hand. A static ability creates a state effect that stores the
 * modifier 4 and the Runner side, and its starting-hand-size hook returns that modifier only for
 * the stored side.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class AndromedaDispossessedRistie : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new AndromedaDispossessedRistieState(4, PlayerSide.Runner));
        }

        public class AndromedaDispossessedRistieState : StateEffect
        {
            private int mModifier;
            private PlayerSide mSide;

            public AndromedaDispossessedRistieState(int modifier, PlayerSide side)
            {
                mModifier = modifier;
                mSide = side;
            }

            public override int GetStartingHandSizeModifier(PlayerSide side)
            {
                // Any other side gets 0, so the Corporation's starting hand is left unchanged.
                if (side != mSide)
                    return 0;

                return mModifier;
            }
        }
    }
}
