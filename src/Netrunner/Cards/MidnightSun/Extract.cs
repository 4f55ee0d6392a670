/*
 * The Corp gains 6 credits and is then offered a nested cost to trash 1 of its installed cards.
 * Only if that cost is paid does the IfPaid branch add 3 more credits, for 9 in total.
 */
using Netrunner.Engine;


namespace Netrunner.Cards.MidnightSun;

public class Extract : CardRules
{
    public override void OnInstantiate()
    {
        CardDefinitionUtilities.Instruction_NestedEffectCost(
            AddPlayAbility().Instruction().Effects(
                data =>  new GainCreditsEffect(PlayerSide.Corporation, 6)
            ),
            Costs.EffectCost.Trash(
                1,
                gs => gs.GetInstalledCorpCards(), 
                "Trash 1 of your installed cards"
            )
        ).IfPaid().Instruction().Effects(
            data => new GainCreditsEffect(PlayerSide.Corporation, 3)
        );
    }
}
