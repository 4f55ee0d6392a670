/*
 * For 2 credits, the card can interrupt to avoid 1 tag, and it trashes itself whenever another
 * card is stolen.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class NewAngelesCityHall : CardRules
    {
        public override void OnInstantiate()
        {
            PaidInterruptAbility_AvoidTags(Costs.FromCredits(2), 1);

            AddTriggeredAbility(EventTrigger.OnOtherStolen)
                .Instruction()
                .Effects(
                    data => new TrashEffect(data.SourceCard)
                );
        }
    }
}
