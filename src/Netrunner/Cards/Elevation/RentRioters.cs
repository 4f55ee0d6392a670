/*
 * A one-shot paid ability: 3 clicks plus trashing this card give the Runner 9 credits.
 */
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Elevation
    {
        /// <summary>Rent Rioters (Elevation 037)</summary>
        public class RentRioters : CardRules
        {
            public override void OnInstantiate()
            {
                // Both costs are paid up front, so the card is gone before the 9 credits arrive.
                var paidAbil = AddPaidAbility(new Costs() { Clicks = 3, TrashThis = true })
                    .Description("Gain 9{credit}.").Instruction();
                // The effect is attached to the instruction created above.
                paidAbil.Effects(data =>
                    new GainCreditsEffect(PlayerSide.Runner, 9)
                );
            }
        }
    }
}
