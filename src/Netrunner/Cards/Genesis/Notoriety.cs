/*
 * Playable only after successful runs on HQ, R&D and Archives in the same turn; when played, the
 * card moves into the runner's score area and is worth 1 point there.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Notoriety : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility_AlwaysActive(card => new WorthPointsInRunnerScoreAreaState(1));
            
            // All three successful-run checks must hold together, so a turn that misses any one of
            // these servers blocks play.
            AddPlayCondition(data => data.GameState.TurnHistory.SuccessfulHQRun()
                                     && data.GameState.TurnHistory.SuccessfulRnDRun()
                                     && data.GameState.TurnHistory.SuccessfulArchivesRun());
            
            AddPlayAbility().Instruction()
                .Effects(data => new RulesEffect[] { new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.RunnerScorePile, false) });
        }
    }
}
