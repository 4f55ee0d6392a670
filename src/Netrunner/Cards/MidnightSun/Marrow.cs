/*
 * Defines one card's rules: +1 memory and +3 Runner max hand size as static effects, 1 core damage
 * on install, and sabotage 1 each time another card is scored.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Marrow : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(1));

            AddStaticAbility(card => new MaxHandSizeModifierStateEffect(3, PlayerSide.Runner));

            CardDefinitionUtilities.Instruction_Damage(AddTriggeredAbility(EventTrigger.OnInstall), 1, DamageType.Core, true);

            CardDefinitionUtilities.Instruction_Sabotage(AddTriggeredAbility(EventTrigger.OnOtherScored), 1);
        }
    }
}
