/*
 * When this card is accessed outside Archives, the Corporation may pay 4 credits to add two tags.
 * The card is also revealed while it is being accessed.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class Behold : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_RevealWhileAccessed();
            // The trigger is optional, and the Corporation pays the nested cost. The tags are
            // added only on the IfPaid branch.
            AddTriggeredAbility(EventTrigger.OnAccessed).Optional()
                .TriggerCondition((data) => data.SourceCard.Zone != CardInstanceZoneType.Archives)
                .Instruction().NestedCost((data) => new NestedCost { CostOptions = new Costs[] { Costs.FromCredits(4) }, Side = PlayerSide.Corporation })
                .IfPaid().Instruction().Effects( (_) => new TagsEffect(2));
        }
    }
}
