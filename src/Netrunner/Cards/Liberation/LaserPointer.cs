/*
 * Adds an optional triggered ability that fires when another card is encountered and that card's
 * final subtypes include AP, Destroyer or Observer. The nested cost is trashing this card; if it
 * is paid, a bypass effect resolves.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class LaserPointer : CardRules
    {
        public override void OnInstantiate()
        {
            // Final subtypes are checked, so subtypes gained or lost through other effects decide
            // whether the trigger fires.
            CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(EventTrigger.OnOtherEncountered)
                                                          .TriggerCondition(data => data.TriggerParameters.SubjectCard
                                                                                        .GetFinalSubtypes().Contains(Subtype.AP) ||
                                                                                    data.TriggerParameters.SubjectCard
                                                                                        .GetFinalSubtypes().Contains(Subtype.Destroyer) ||
                                                                                    data.TriggerParameters.SubjectCard
                                                                                        .GetFinalSubtypes().Contains(Subtype.Observer))
                                                          .Optional(),
                                                          data => Costs.TRASH)
                           .IfPaid().Instruction()
                           .Effects(data => new BypassEffect());
        }
    }
}
