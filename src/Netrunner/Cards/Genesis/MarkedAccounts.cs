/*
 * Works as a credit store: at each corp turn start 1 credit moves from the card to the corp, and a
 * click places 3 bank credits on it.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class MarkedAccounts : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
                .AutoTrigger(AutoTriggerStep.GainCredits)
                .Instruction()
                .Effects((data => new TakeCreditsFromCardEffect(PlayerSide.Corporation, 1, data.SourceCard)));

            // Example: one click adds 3 credits, which then pay out 1 per corp turn over the next
            // three turns.
            AddPaidAbility(Costs.ONE_CLICK)
                .Description("Place 3{credit} from the bank on Marked Accounts.")
                .Instruction()
                .Effects((data => new PlaceCreditsOnCardEffect(3, data.SourceCard)));
        }
    }
}
