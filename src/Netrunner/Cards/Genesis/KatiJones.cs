/*
 * Two one-click abilities: one places 3 credits from the bank on the card, and the other moves all
 * of its credits to the Runner. Both read this turn's history, so using either one blocks both for
 * the rest of the turn.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class KatiJones : CardRules
    {
        public override void OnInstantiate()
        {
            // Allowed only if this turn's history has no AbilityUsedRecord for this card, so this
            // ability and the take ability below share one use per turn.
            AddPaidAbility(Costs.ONE_CLICK)
                .Description("Place 3{credit} from the bank on Kati Jones.")
                .AbilityCondition(
                    data => !data.GameState.TurnHistory.Any<AbilityUsedRecord>(
                        aur =>
                            aur.Card == data.SourceCard
                    )
                )
                .Instruction()
                .Effects(
                    data => new PlaceCreditsOnCardEffect(
                        3,
                        data.SourceCard
                    )
                );

            // The amount is read from the card when the effect is built; for example, after
            // placing credits on two earlier turns it takes all 6.
            AddPaidAbility(Costs.ONE_CLICK)
                .Description("Take all credits from Kati Jones.")
                .AbilityCondition(
                    data => !data.GameState.TurnHistory.Any<AbilityUsedRecord>(
                        aur =>
                            aur.Card == data.SourceCard
                    )
                )
                .Instruction()
                .Effects(
                    data => new TakeCreditsFromCardEffect(
                        PlayerSide.Runner,
                        data.SourceCard.Credits,
                        data.SourceCard
                    )
                );
        }
    }
}
