/*
 * Loads 12 credits on rez, and each Corporation turn start moves 3 of them to the Corporation. The
 * card is trashed once emptied, after four turns if nothing else changes its credits.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class AdonisCampaign : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;

            LoadCredits(EventTrigger.OnRez, 12);
            WhenCreditsEmpty_Trash();

            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
                .AutoTrigger(AutoTriggerStep.GainCredits)
                .Instruction()
                .Effects(data => new TakeCreditsFromCardEffect(PlayerSide.Corporation, 3, data.SourceCard));
        }
    }
}
