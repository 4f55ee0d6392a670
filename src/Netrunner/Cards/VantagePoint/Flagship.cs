/*
 * Installs only on HQ or R&D. While it is active, a run whose current target is this card's server
 * cannot be declared successful. A persistent access restriction caps total accesses at 1 and
 * lists this card in Exclusions.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
    public class Flagship : CardRules
    {
        public override bool CanInstall(Server target) => (target is HQ || target is RnD);

        public override void OnInstantiate()
        {
            AddStaticAbility(card => new RunCannotBeDeclaredSuccessfulState(pData => pData.Run.CurrentTarget == pData.CardSource.Server));
            AddStaticAbility(card => new AccessRestrictionState(r => 
                new System.Collections.Generic.List<AccessRestriction>() { new AccessRestriction()
                    {
                        Exclusions = new System.Collections.Generic.List<CardInstance> { r.CardSource },
                        MaxTotalAccesses = 1
                    } })).Persistent();
        }
    }
}
