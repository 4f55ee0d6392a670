using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class BasilarSynthgland2KVJ : CardRules
    {
        public override void OnInstantiate()
        {
            // Installing deals 2 core damage.
            CardDefinitionUtilities.Instruction_Damage(AddTriggeredAbility(EventTrigger.OnInstall), 2, DamageType.Core, true);

            // The Runner gets +1 click for as long as this is active.
            AddStaticAbility(card => new ClickModifierStateEffect(1, PlayerSide.Runner));
        }
    }
}
