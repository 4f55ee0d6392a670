/*
 * Reveals the card while it is accessed. When it is accessed outside Archives, an optional trigger
 * offers the Corporation a nested 4-credit cost. If that is paid, the Runner gets 1 tag and takes
 * 3 net damage.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Snare : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_RevealWhileAccessed();

            AddTriggeredAbility(EventTrigger.OnAccessed)
                .Optional()
                .TriggerCondition(data => data.SourceCard.Zone != CardInstanceZoneType.Archives)
                .Instruction()
                .NestedCost(data =>
                {
                    // Only one cost option is offered, 4 credits, and the Corporation is the side
                    // that pays it.
                    return new NestedCost()
                    {
                        CostOptions = new Costs[]
                        {
                            Costs.FromCredits(4)
                        },
                        Side = PlayerSide.Corporation,
                    };
                })
                .IfPaid()
                .Instruction()
                .Effects(_ =>
                    new RulesEffect[]
                    {
                        new TagsEffect(1),
                        new DamageEffect(3, DamageType.Net)
                    });
        }
    }
}
