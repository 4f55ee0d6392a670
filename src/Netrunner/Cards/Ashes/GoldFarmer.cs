using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class GoldFarmer : CardRules
    {
        // Whenever a printed subroutine on this ice is broken, the Runner loses 1 [Credits].
        // [Subroutine] End the run unless the Runner pays 3 [Credits].
        // [Subroutine] End the run unless the Runner pays 3 [Credits].
        public override void OnInstantiate()
        {    
            // Counts only breaks on this ice of its printed subroutines. Breaking a granted
            // subroutine costs the Runner nothing.
            AddTriggeredAbility(EventTrigger.OnSubroutineBroken)                
                .TriggerCondition(data => ReferenceEquals(data.SourceCard, data.TriggerParameters.SubjectCard) && data.SourceCard.CardRules.GetPrintedSubroutines().Contains(data.TriggerParameters.SubjectAbility))
                .Instruction().Effects(_ => new LoseCreditsEffect(PlayerSide.Runner, 1));
        // Two identical subroutines, each asking for its own 3-credit payment.
        CardDefinitionUtilities.Instruction_EndTheRun(CardDefinitionUtilities.Instruction_NestedCreditCost(AddSubroutineAbility("End the run unless the Runner pays 3{credit}."), PlayerSide.Runner, 3).IfNotPaid());
        CardDefinitionUtilities.Instruction_EndTheRun(CardDefinitionUtilities.Instruction_NestedCreditCost(AddSubroutineAbility("End the run unless the Runner pays 3{credit}."), PlayerSide.Runner, 3).IfNotPaid());

    }
}
}
