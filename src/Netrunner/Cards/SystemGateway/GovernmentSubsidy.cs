/*
 * A play ability with one instruction that gives the Corporation 15 credits, with no condition or
 * targets.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6154
    public class GovernmentSubsidy : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 15));
        }
    }
}
