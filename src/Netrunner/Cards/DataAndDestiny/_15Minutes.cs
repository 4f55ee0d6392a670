/*
 * Gives an agenda a one-click paid ability that shuffles it back into R&D. ActiveInZone limits
 * that ability to when the card sits in the Runner's score pile.
 */
using Netrunner.Engine;
using Newtonsoft.Json;

namespace Netrunner.Cards.DataAndDestiny
{
    public class _15Minutes : CardRules
    {
        public override void OnInstantiate()
        {
            AddPaidAbility(Costs.ONE_CLICK)
                .Description("Shuffle 15 Minutes into R&D. The Corp can trigger this ability while 15 Minutes is in the Runner's score area.")
                .Instruction()
                .Effects(data => new ShuffleCardsIntoZoneEffect(data.SourceCard, CardInstanceZoneType.RnD))
                .ActiveInZone(CardInstanceZoneType.RunnerScorePile);
        }
    }
}
