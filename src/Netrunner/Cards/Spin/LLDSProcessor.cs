/*
 * Whenever another icebreaker is installed, gives that card +1 strength through a strength
 * modifier scoped to the turn. The trigger is mandatory because Optional() is never called.
 */
using Netrunner.Engine;
using System;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class LLDSProcessor : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherInstalled)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.Icebreaker))
                .Instruction().Effects((data) => StateCreationEffect.CreateStrengthMod(RulesScope.Turn, 1, data.TriggerParameters.SubjectCard));
        }
    }
}
