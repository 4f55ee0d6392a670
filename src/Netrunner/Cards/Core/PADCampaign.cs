/*
 * At each Corporation turn start, an auto-triggered ability in the gain-credits step gives the
 * Corporation 1 credit.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class PADCampaign : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;

            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
                .AutoTrigger(AutoTriggerStep.GainCredits)
                .Instruction()
                .Effects(_ => new GainCreditsEffect(PlayerSide.Corporation, 1));
        }
    }
}
