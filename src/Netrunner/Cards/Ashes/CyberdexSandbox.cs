using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Cyberdex Sandbox
    /// * Agenda {PointValues 2}
    /// Untranslated text from reference DB:  
    /// The first time each turn the Runner purges, gain 4 [Credit].
    /// When you score this agenda, you may purge virus counters.
    /// </summary>
    public class CyberdexSandbox : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnPurgeVirus)
                .AbilityCondition(data => data.GameState.TurnHistory.None<PurgeVirusRecord>())
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 4));

            AddTriggeredAbility(EventTrigger.OnScore)
                .Instruction()
                .Optional()
                .Effects(data => new PurgeVirusCountersEffect());
        }
    }
}
