/*
 * Ice rules with a paid ability usable from HQ. For one click and 1 credit, trashing this card
 * from hand moves 3 advancement counters onto a chosen installed ice. Once installed, the card can
 * be advanced, gains strength from its advancements, and has one subroutine that gains 1 credit
 * and ends the run.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class TreeLine : CardRules
    {
        public override void OnInstantiate()
        {
            var advAbility = AddPaidAbility(
                new Costs { Clicks = 1, Credits = 1, TrashThis = true }
                )
                .ActiveInZone(CardInstanceZoneType.HQ)
                .Instruction();
            // Only installed ice qualify, so with none installed the Corp has no target to pick.
            advAbility.Targets_CorpPicksOneOf(
                data => data.GameState.GetAllIce().Where(ci => ci.IsInstalled()).ToList()
                ).Effects(data =>
                {
                    return new MoveCounterEffect(
                        3,
                        CounterType.Advancement,
                        null,
                        data.GetTarget()
                        );
                });
        
            StaticAbility_CanBeAdvanced();
            AddStaticAbility(
                card => new StrengthPerAdvancementState()
                );

            // Subroutine: Gain 1 credit. End the run.
            AddSubroutineAbility(
                "Gain 1{credit}. End the run."
                )
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 1))
                .Instruction_EndTheRun();
        }
    }
}
