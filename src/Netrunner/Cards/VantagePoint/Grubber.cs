/*
 * Defines an ice that gives the Corp 1 bad publicity when it is rezzed, but only if its server is
 * a CentralServer. It adds two identical subroutines through a shared helper.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
    public class Grubber : CardRules
    {
        public override void OnInstantiate()
        {            
            AddTriggeredAbility(EventTrigger.OnRez)
                .AbilityCondition(data => data.SourceCard.Server is CentralServer)
                .Instruction()
                .Effects(data => new BadPublicityEffect(1));

            AddEndTheRunUnlessPays3Subroutine();
            AddEndTheRunUnlessPays3Subroutine();

        }

        /// <summary>
        /// Nests a 3-credit Runner cost inside the subroutine and puts end-the-run on the IfNotPaid
        /// branch, so the run ends only if the Runner does not pay.
        /// </summary>
        void AddEndTheRunUnlessPays3Subroutine()
        {
            CardDefinitionUtilities.Instruction_EndTheRun(
                    CardDefinitionUtilities.Instruction_NestedCreditCost(
                        AddSubroutineAbility("End the run unless the Runner pays 3 {credit}."), PlayerSide.Runner, 3
                        ).IfNotPaid());
        }
    }
}
