/*
 * Scoring places 2 agenda counters, and the paid ability spends a click plus one counter for 7
 * credits and 1 bad publicity.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class GeothermalFracking : CardRules
    {
        public override void OnInstantiate()
        {
            // when scored, gain 2 agenda counters.
            AddTriggeredAbility(EventTrigger.OnScore).Instruction().Effects((data) => new PlaceAgendaCounterEffect(2));

            //  1[Click],1 counter: Gain 7[Credits] and take 1 bad publicity.
            Ability pay = AddPaidAbility(new Costs { Clicks = 1, AgendaCounters = 1 }).Description("Gain 7{credit} and take 1 bad publicity.").Instruction();
            // Both effects return as one array, so they resolve within the same instruction.
            pay.Effects((data) => new RulesEffect[] { new GainCreditsEffect(PlayerSide.Corporation, 7), new BadPublicityEffect(1) });
        }
    }
}
