/*
 * Three abilities, each paid by trashing this card: jack out during a run, remove a tag, or, on
 * the corp's turn, cut a trace's base strength to 0.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class FlipSwitch : CardRules
    {
        public override void OnInstantiate()
        {
            // Both conditions must hold: the corp is not the active player, and RunState is not
            // None.
            AddPaidAbility(Costs.TRASH)
                .Description("Jack out.")
                .AbilityCondition(data => data.GameState.GetActivePlayer() != PlayerSide.Corporation)
                .AbilityCondition(data => data.GameState.RunState != RunState.None)
                .Instruction()
                .Effects(data => new JackoutEffect());

            // This is not offered at zero tags, so RemoveTagEffect(1) only runs when there is a
            // tag to remove.
            AddPaidAbility(Costs.TRASH)
                .Description("Remove 1 tag.")
                .AbilityCondition(data => data.GameState.GetActivePlayer() != PlayerSide.Corporation)
                .AbilityCondition(data => data.GameState.Tags > 0)
                .Instruction()
                .Effects(data => new RemoveTagEffect(1));

            // As an interrupt, it is relevant only when the pending effects include a TraceEffect,
            // and it is usable only while the corp is the active player.
            AddPaidInterruptAbility(Costs.TRASH)
                .Description("Reduce the base trace strength of a trace to 0.")
                .AbilityCondition(data => data.GameState.GetActivePlayer() == PlayerSide.Corporation)
                .RelevanceCondition((data, effects) => effects.Any(e => e is TraceEffect))
                .Instruction()
                .Effects(data => new ReduceTraceStrengthTo0Effect());
        }
    }
}
