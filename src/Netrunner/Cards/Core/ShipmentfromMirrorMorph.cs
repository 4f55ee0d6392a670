/*
 * Corp event that keeps offering installs from HQ until the Corporation passes or three cards have
 * been installed.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class ShipmentfromMirrorMorph : CardRules
    {
        public override void OnInstantiate()
        {
            // The label lets Goto loop back here. Each action stores whether it was a pass. The
            // loop exits to done on a pass or once three InstallRecords are in the resolution
            // history.
            AddPlayAbility().Instruction().Label("install")
                .ResolutionTimeActions(ShipmentfromMirrorMorphRTA)
                .OnRta((data, aa) => data.Store("pass", aa.Type == PlayerActionType.PassPriority))
                .Goto(data => data.Retrieve<bool>("pass") || data.ResolutionHistory.OfType<InstallRecord>().Count==3 ? "done" : "install");

            // Offers one install per CorpInstallable card in HQ plus a pass, so the Corporation
            // can stop even with nothing installable.
            AvailableAction[] ShipmentfromMirrorMorphRTA(AbilityInvocationData data)
            {
                return data.GameState.HQ.Hand.Where(ci => ci.CorpInstallable).Select(ci => new AvailableAction
                {
                    Type = PlayerActionType.InstallCorp,
                    Card1 = ci
                }).Append(new AvailableAction
                {
                    Type = PlayerActionType.PassPriority
                }).ToArray();
            }
        }
    }
}
