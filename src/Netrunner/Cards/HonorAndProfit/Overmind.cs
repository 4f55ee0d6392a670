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

            StandardIcebreakingAbility(new Costs() { PowerCounters = 1 }, 1);

            StandardPumpAbility(1, 1);
        }
    }
}
