/*
 * An icebreaker for barriers with a normal pump and a larger pump that needs threat 4 and can be
 * used once per run.
 */
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Liberation
    {
        //Pressure Spike(Liberation 081)
        public class PressureSpike : CardRules
        {
            public override void OnInstantiate()
            {
                // Breaks barrier subroutines only.
                StandardIcebreakingAbility(1, 1, Subtype.Barrier);
                StandardPumpAbility(2, 3, RulesScope.Encounter);
                // This second pump is gated by Threat(4), and OncePerRun stops a repeat in the
                // same run even across several encounters.
                StandardPumpAbility(2, 9, RulesScope.Encounter)
                    .Threat(4)
                    .OncePerRun()
                ;
            }
        }
    }
}
