/*
 * Adds 1 strength to any card that is asked about and sits in the same server as this card; all
 * other cards get 0.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class ExperientialData : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new ModifyCardStrengthState(pData => pData.CardSource.Server != pData.CardToModify.Server ? 0 : 1));
        }
    }
}
