/*
 * Registers a sentry icebreaking ability usable only while the encountered ice is on a
 * CentralServer, plus a standard pump ability.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.HonorAndProfit
{
    public class Alias : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, Subtype.Sentry)
                .AbilityCondition(data => data.GameState.EncounteredIce.Server is CentralServer);

            StandardPumpAbility(2, 3);
        }
    }
}
