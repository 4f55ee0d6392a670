/*
 * Must be hosted, and only an icebreaker can host it. Its static state adds 1 strength only to the
 * card that hosts it, and 0 to every other card.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class ThePersonalTouch : CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            return target.Info.SubTypes.Contains(Subtype.Icebreaker);
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;
            AddStaticAbility(card => new ModifyCardStrengthState(pData => pData.CardSource.HostParent == pData.CardToModify ? 1 : 0));
        }
    }
}
