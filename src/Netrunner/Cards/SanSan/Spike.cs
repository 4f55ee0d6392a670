/*
 * Registers a cloud barrier breaker that adds the installed icebreaker count to its own strength,
 * breaking through the trash-cost standard ability with argument 3.
 */
using Newtonsoft.Json;
using Netrunner.Engine;

namespace Netrunner.Cards.SanSan
{
    public class Spike : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility_AlwaysActive(card => new CloudICEBreakerState(card));

            // Only this card gets the bonus. For example, with 2 icebreakers installed it gains
            // +2.
            AddStaticAbility(card => new ModifyCardStrengthState(pData => pData.CardSource == pData.CardToModify ? pData.GameState.InstalledIcebreakers().Count : 0));

            StandardIcebreakingAbility(Costs.TRASH, 3, Subtype.Barrier);
        }
    }
}
