/*
 * Loads 16 credits on rez, takes 2 of them for the corp at each corp turn start, and trashes
 * itself once empty, so 16 credits last 8 turns.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class EveCampaign : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;
            
            LoadCredits(EventTrigger.OnRez, 16);
            
            WhenCreditsEmpty_Trash();

            // AutoTrigger places this payout in the credit-gain step of the corp's turn start.
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
                .AutoTrigger(AutoTriggerStep.GainCredits)
                .Instruction()
                .Effects((data => new TakeCreditsFromCardEffect(PlayerSide.Corporation, 2, data.SourceCard)));
        }
    }
}
