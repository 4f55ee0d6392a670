/*
 * Can be played only when the last turn's history records an unsuccessful run, and playing it
 * gives the Corporation 7 credits.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.CreationAndControl
{
    public class SuccessfulDemonstration : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.LastTurnHistory.UnsuccessfulRun());
            AddPlayAbility().Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 7));
        }
    }
}
