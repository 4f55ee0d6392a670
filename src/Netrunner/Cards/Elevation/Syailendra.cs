/*
 * Defines advanceable ice. When it is encountered with 3 or more advancement counters, the
 * Corporation may add 1 advancement counter to an advanceable card. Its subroutines repeat that
 * placement as an optional choice, make the Runner lose 2 credits, and do 1 net damage.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Elevation
{
    public class Syailendra : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();

            // The condition reads this ice's own advancement tokens, so 2 tokens do nothing and 3
            // allow the optional placement.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddTriggeredAbility(EventTrigger.OnEncounter)
                .Optional().AbilityCondition(data => data.SourceCard.AdvancementTokens >= 3)
                .Instruction(), data => data.GameState.GetAdvanceableCards()).Effects(data => new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTarget()));

            // Choosing Decline (option index 1) jumps to "end" and skips placement. The place
            // option is disabled when no card can be advanced, so the target step only runs when a
            // target exists.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("You may place 1 advancement counter on an installed card you can advance.")
                .Instruction().Choice(data => new SelectSimpleOptionRequest()
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    Minimum = 1,
                    Maximum = 1,
                    Options = new List<string>() { "Place advancement counter", "Decline" },
                    EnabledOptions = new List<bool>() { data.GameState.GetAdvanceableCards().Any(), true }
                }).Goto(data => data.GetSimpleOptionChoice() == 1 ? "end" : "")
                .Instruction(), data => data.GameState.GetAdvanceableCards()).Effects(data => new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTarget()));

            AddSubroutineAbility("The Runner loses 2{credit}.")
                .Instruction().Effects(data => new LoseCreditsEffect(PlayerSide.Runner, 2));

            Subroutine_Damage(1, DamageType.Net);
        }
    }
}
