/*
 * Can be advanced, and its click-and-trash ability deals 3 net damage once the card hosts at least
 * 4 advancement counters.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Ronin : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();
            
            Ability ability = AddPaidAbility(new Costs{Clicks = 1, TrashThis = true})
                .Description("Do 3 net damage. Use this ability only if there are 4 or more hosted advancement counters.");
            // The condition controls when the ability can be used: 3 counters block it and 4 or
            // more allow it. Paying the cost also trashes the card.
            ability.AbilityCondition(data => data.SourceCard.AdvancementTokens >= 4)
                .Instruction()
                .Effects(_ => new DamageEffect(3, DamageType.Net));
        }
    }
}
