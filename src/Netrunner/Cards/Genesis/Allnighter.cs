/*
 * Paying a click and trashing the card gains the Runner 2 clicks, so each use is a net gain of one
 * click.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Allnighter : CardRules
    {
        public override void OnInstantiate()
        {
            Ability abl = AddPaidAbility(
                    new Costs {Clicks = 1, TrashThis = true}
                )
                .Description("Gain 2 clicks.")
                .Instruction();

            abl.Effects(
                data => new GainClicksEffect(
                    PlayerSide.Runner,
                    2
                )
            );
        }
    }
}
