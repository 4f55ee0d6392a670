using Netrunner.Engine;
using Netrunner.Protocol;
 
namespace Netrunner.Cards.HonorAndProfit
{
    public class NearEarthHubBroadcastCenter : CardRules
    {
        /// <summary>
        /// Fires only while TurnHistory holds no ServerCreatedRecord, so any earlier server
        /// creation this turn suppresses the draw.
        /// </summary>
        public override void OnInstantiate()
        {
            // "The first time in a turn a server is created (i.e., a new remote server is created, or a new root
            // server is populated for the first time), draw 1 card."
            AddTriggeredAbility(EventTrigger.OnServerCreated)
                .TriggerCondition(data => data.GameState.TurnHistory.None<ServerCreatedRecord>())
                .Instruction()
                .Effects(data => new DrawCardsEffect(PlayerSide.Corporation, 1));
        }
    }
}
