/*
 * A play effect with two modes, gain 3 credits or draw 3 cards. The Corporation picks one mode, or
 * both while the Runner is tagged.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6157
    public class PredictivePlanogram : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().Modes()
            .SelectionCount(data => data.GameState.IsRunnerTagged() ? 2 : 1)
            .Mode("Gain 3{credit}.").Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 3))
            .Mode("Draw 3 cards.").Instruction().Effects(data => new DrawCardsEffect(PlayerSide.Corporation, 3));
        }
    }
}
