/*
 * Lets this card be installed only in HQ. While it is active, a static state raises the
 * Corporation's maximum hand size by 2.
 */
using Netrunner.Engine;


namespace Netrunner.Cards.Core
{
    public class ResearchStation : CardRules
    {
        public override bool CanInstall(Server target)
        {
            // Any other server target, such as R&D or a remote, is refused.
            return target is HQ;
        }

        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MaxHandSizeModifierStateEffect(2, PlayerSide.Corporation));
        }
    }
}
