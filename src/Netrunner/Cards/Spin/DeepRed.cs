/*
 * Adds a memory modifier of 3 tied to the Caissa subtype. Whenever another program with the Caissa
 * subtype is installed, it offers to activate that program's first ability for free.
 */
using Netrunner.Engine;
using System;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class DeepRed : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(3, Subtype.Caissa));
            // Optional() lets the trigger be declined. The IsProgram check keeps non-program
            // Caissa cards from firing it.
            AddTriggeredAbility(EventTrigger.OnOtherInstalled).Optional()
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.IsProgram && data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.Caissa))
                .Instruction().Effects((data) => new ActivateFirstAbilityForFreeEffect(data.TriggerParameters.SubjectCard));
        }
    }
}
