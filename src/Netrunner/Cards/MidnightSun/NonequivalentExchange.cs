/*
 * The Corp gains 5 credits and may then choose the optional "both_gain_2" effect. Under it the
 * Runner and the Corp each gain 2 more, which brings the Corp to 7 credits in total.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun;
public class NonequivalentExchange : CardRules
{
    public override void OnInstantiate()
    {
        CardDefinitionUtilities.Instruction_OptionalEffects(
            AddPlayAbility().Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 5)),
            PlayerSide.Corporation,
            "both_gain_2",
            "Have each player gain 2{credit}",
            data =>
                new RulesEffect[]
                {
                    new GainCreditsEffect(PlayerSide.Runner, 2),
                    new GainCreditsEffect(PlayerSide.Corporation, 2),
                }
        );
    }
}
