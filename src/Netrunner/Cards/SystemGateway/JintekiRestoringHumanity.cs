/*
 * At the end of each Corporation turn, the Corporation gains 1 credit if Archives' discard holds
 * at least one face-down card. An empty or all-face-up discard gives nothing.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6151
    public class JintekiRestoringHumanity : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnCorpTurnEnd)
            .TriggerCondition(data => data.GameState.Archives.Discard.Any(card => card.CardState == CardState.FaceDown))
            .Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 1));
        }
    }
}
