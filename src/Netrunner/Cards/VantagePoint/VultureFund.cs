/*
 * An operation that gives the Corporation 14 credits and 1 bad publicity, both from a single
 * instruction.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
    public class VultureFund : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility()
                .Instruction()
                .Effects(data => new RulesEffect[] 
                {
                    new GainCreditsEffect(PlayerSide.Corporation, 14),
                    new BadPublicityEffect(1)
                });
        }
    }
}
