/*
 * When another card is stolen, the Runner may pay 1 click and 2 credits to negate the effect. If
 * the Runner does not pay, 1 core damage is dealt, marked with the Runner as responsible.
 */
namespace Netrunner.Cards.MidnightSun;

using Netrunner.Engine;

public class ThuleSubseaSafetyBelow : CardRules
{
    public override void OnInstantiate()
    {
        CardDefinitionUtilities.Instructions_NestedNegateCost_Effect(
            AddTriggeredAbility(EventTrigger.OnOtherStolen), PlayerSide.Runner, 
            data => new Costs { Clicks = 1, Credits = 2 }, 
            data => new DamageEffect(1, DamageType.Core).WithRunnerResponsible());
    }
}
