/*
 * Requires an ICE host and adds two static strength modifiers. The host ice gets -2, and any other
 * ice in the same server as the host gets -1.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class Monkeywrench : CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            return target.IsIce;
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;
            AddStaticAbility(card => new ModifyCardStrengthState(pData =>
                                                                     pData.CardSource.HostParent == pData.CardToModify ? -2 : 0));
            // Both modifiers can be evaluated for the same ice, so the helper excludes the host to
            // keep it at -2 rather than -3.
            AddStaticAbility(card => new ModifyCardStrengthState(pData => IsOtherIceProtectingSameServer(pData) ? -1 : 0));
        }

        /// <summary>
        /// Returns false for the host itself and for ice with no server. It returns true only when
        /// the ice shares the host's server.
        /// </summary>
        internal static bool IsOtherIceProtectingSameServer(ModifyCardStrengthState.PredicateData pData)
        {
            var iceToModify = pData.CardToModify;
            var hostIce = pData.CardSource.HostParent;
            if (iceToModify == hostIce)
                return false;
            if (iceToModify.Server == null)
                return false;
            // The host is expected to be in a server whenever another ice with a server is
            // evaluated.
            Asserts.True(hostIce.Server != null);
            if (iceToModify.Server == hostIce.Server)
                return true;
            return false;
        }
    }
}
