/*
 * On encounter, the Runner faces a mandatory nested cost of 3 credits with spending type Use. If
 * it is not paid, the run ends. An end-the-run subroutine follows.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Tollbooth : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnEncounter).Instruction().MandatoryNestedCost(data => new NestedCost()
                {
                    CostOptions = new []{Costs.FromCredits(3)},
                    Side = PlayerSide.Runner,
                    SpendingType = SpendingType.Use
                })
                .IfNotPaid()
                .Instruction_EndTheRun();
            Subroutine_EndTheRun();
        }
    }
}
