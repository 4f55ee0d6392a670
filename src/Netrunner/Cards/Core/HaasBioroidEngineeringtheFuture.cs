/*
 * Gives the Corp 1 credit when another Corp card is installed, but only if turn history holds no
 * install record for a Corporation card at check time.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class HaasBioroidEngineeringtheFuture : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherCorpCardInstalled)
                .TriggerCondition(data => data.GameState.TurnHistory.None<InstallRecord>(ir => ir.InstalledCard.Info.Side == PlayerSide.Corporation))
                .Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 1));
        }
    }
}
