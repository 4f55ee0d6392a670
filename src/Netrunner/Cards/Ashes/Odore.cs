using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Odore
    /// * Icebreaker {str 0} {PointValues 3}
    /// Untranslated text from reference DB:  
    /// ? [Credit]: Break 2 Sentry subroutines. ? [Credit]: Break 1 Sentry subroutine. ? [Credit]: +3 [Str] for the
    /// remainder of this run. Use only if you'd 3 or more virtual resources installed.
    /// </summary>
    public class Odore : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(2, 0, new Subtype[] { Subtype.Sentry });
            // Only this second break ability checks the rig: it is usable with 3 or more virtual
            // resources installed.
            StandardIcebreakingAbility(0, 1, new Subtype[] { Subtype.Sentry })
                .AbilityCondition(data => data.GameState.Rig.Count(ci => ci.IsVirtualResource) >= 3);
            StandardPumpAbility(3, 3);
        }
    }
}
