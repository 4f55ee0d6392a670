/*
 * Defines one card's rules: 1 core damage on install, and a static effect that makes every Event
 * cost 1 less.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Ghosttongue : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_Damage(AddTriggeredAbility(EventTrigger.OnInstall), 1, DamageType.Core, true);

            // Returns -1 for Event cards and 0 for all others, so only Events get cheaper.
            AddStaticAbility(card => new ModifyCardCostState((pd) => pd.CardToModify.Info.Type == CardType.Event ? -1 : 0));
        }
    }
}
