/*
 * On install, places power counters equal to the total free memory at that moment. The icebreaking
 * ability costs one power counter per use, and a standard pump ability is added.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
 
namespace Netrunner.Cards.HonorAndProfit
{
    public class Overmind : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnInstall)
                .Instruction()
                .Effects(data => new PlacePowerCounterEffect(data.GameState.GetTotalFreeMemory()));

            StandardIcebreakingAbility(Costs.ONE_POWER_COUNTER, 1);

            StandardPumpAbility(1, 1);
        }
    }
}
