/*
 * For a click plus trashing this card, the Runner gains one credit per virus counter on it, so
 * zero counters yield zero credits.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.Spin
{
    public class GormanDripv1 : CardRules
    {
        public override void OnInstantiate()
        {
            Ability gainCredits = AddPaidAbility(new Costs() { Clicks = 1, TrashThis = true }).Description("Gain 1{credit} for each virus counter on Gorman Drip v1.").Instruction();
            gainCredits.Effects(data => new GainCreditsEffect(PlayerSide.Runner, data.SourceCard.VirusCounters));
        }
    }
}
