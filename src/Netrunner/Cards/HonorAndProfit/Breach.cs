/*
 * Registers a barrier icebreaking ability usable only while the encountered ice is on a
 * CentralServer, plus a standard pump ability.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.HonorAndProfit
{
    public class Breach : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(2, 3, Subtype.Barrier)
                .AbilityCondition(data => data.GameState.EncounteredIce.Server is CentralServer);

            StandardPumpAbility(2, 4);
        }
    }
}
