/*
 * Registers a code gate icebreaking ability limited by condition to ice on a CentralServer, plus a
 * standard pump ability.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
 
namespace Netrunner.Cards.HonorAndProfit
{
    public class Passport : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, Subtype.CodeGate)
                .AbilityCondition(data => data.GameState.EncounteredIce.Server is CentralServer);

            StandardPumpAbility(2, 2);
        }
    }
}
