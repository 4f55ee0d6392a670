/*
 * Advanceable ice. On encounter the Corporation may spend one advancement token to make the Runner
 * lose 3 credits, and it has a lose-3-credits subroutine followed by an end-the-run subroutine.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Mestnichestvo : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();
            CardDefinitionUtilities.Instructions_NestedCost_Effect(
                AddTriggeredAbility(EventTrigger.OnEncounter).Optional(),
                (data) => new Costs() { AdvancementTokens = 1 },
                (data) => new LoseCreditsEffect(PlayerSide.Runner, 3));
            AddSubroutineAbility("The Runner loses 3{credit}.").Instruction().Effects((data) => new LoseCreditsEffect(PlayerSide.Runner, 3));
            Subroutine_EndTheRun();
        }
    }
}
