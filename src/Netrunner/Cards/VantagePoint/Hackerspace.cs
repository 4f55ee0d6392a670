/*
 * Card rules for a host that accepts only unique cards with the Companion or Connection subtype,
 * and cuts the install cost of each card installed onto it by 1. It adds 2 to the Runner's maximum
 * hand size while it hosts at least one Companion and at least one Connection.
 */
using Netrunner.Engine;
using System;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class Hackerspace : CardRules
    {
        public override bool CanHostCard(CardInstance thisCard, CardInstance target)
        {
            var targetSubtypes = target.GetFinalSubtypes();
            // Both checks read final subtypes, so subtypes changed by other effects count, and a
            // unique card with neither subtype is refused.
            return (targetSubtypes.Contains(Subtype.Companion) || targetSubtypes.Contains(Subtype.Connection)) && 
                target.Info.IsUnique;
        }

        public override int GetHostedInstallCostModifier(CardInstance cardBeingInstalled)
        {
            // The same flat -1 applies to whatever card is installed, e.g. a 3-credit install onto
            // this host becomes 2.
            return -1;
        }

        public override void OnInstantiate()
        {
            AddStaticAbility(
                card => new MaxHandSizeModifierStateEffect(pd => 
                { 
                    // A single hosted card with both subtypes satisfies both Any checks on its
                    // own; any other side gets 0.
                    return pd.SideToModify == PlayerSide.Runner && 
                        pd.CardSource.HostChildren.Any(hc => hc.GetFinalSubtypes().Contains(Subtype.Companion)) && 
                        pd.CardSource.HostChildren.Any(hc => hc.GetFinalSubtypes().Contains(Subtype.Connection)) ?
                        2 : 0; 
                })
            );
        }
    }
}
