/*
 * When another installed Corporation card is ICE in this card's server, the Corporation is offered
 * a rez of that ICE or a pass.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class AmazonIndustrialZone : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherCorpCardInstalled).TriggerCondition(data =>
                    { return data.TriggerParameters.SubjectCard.IsIce && data.TriggerParameters.SubjectCard.Server == data.SourceCard.Server; })
                .Instruction().ResolutionTimeActions(AmazonIndustrialZoneRTA);

            AvailableAction[] AmazonIndustrialZoneRTA(AbilityInvocationData data)
            {
                // The pass option lets the Corporation decline. The -3 modifier lowers the rez
                // cost, so a 5-credit ICE rezzes for 2.
                return new AvailableAction[]
                {
                    new AvailableAction {Type = PlayerActionType.Rez, Card1 = data.TriggerParameters.SubjectCard, CreditCostModifier = -3},
                    new AvailableAction {Type = PlayerActionType.PassPriority}
                };
            }
        }
    }
}
