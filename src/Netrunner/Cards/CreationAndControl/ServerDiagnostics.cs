/*
 * Defines a Corp card that gains 2 credits automatically at the start of each Corp turn. It
 * trashes itself when another Corp card of type ICE is installed.
 */
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class ServerDiagnostics : CardRules
        {
            public override void OnInstantiate()
            {
                ConfirmNoRezBeforeStartOfTurn = true;
                AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnCorpTurnBegin})
                    .AutoTrigger(AutoTriggerStep.GainCredits)
                    .Instruction()
                    .Effects((data) => new GainCreditsEffect(PlayerSide.Corporation, 2));
                // Only the installed card's type is checked, so any other ICE installed this way
                // trashes the card.
                AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnOtherCorpCardInstalled })
                    .TriggerCondition((data) => data.TriggerParameters.SubjectCard.Info.Type == CardType.ICE)
                    .Instruction()
                    .Effects((data) => new TrashEffect(data.SourceCard));
            }
        }
    }
}
