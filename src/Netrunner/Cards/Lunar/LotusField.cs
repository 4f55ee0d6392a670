/*
 * Ice with an end-the-run subroutine and a nested state effect that reports strength cannot be
 * lowered, but only for the card that owns it.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Lunar
{
    public class LotusField : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new LotusFieldState());
            Subroutine_EndTheRun();
        }

        public class LotusFieldState : StateEffect
        {
            public override bool StrengthCannotBeLowered(CardInstance context)
            {
                return context == Owner;
            }
        }
    }
}
