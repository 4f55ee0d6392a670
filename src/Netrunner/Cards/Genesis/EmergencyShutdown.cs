/*
 * Playable only after a successful HQ run this turn; when played, the runner picks one rezzed ICE
 * and it is derezzed.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class EmergencyShutdown : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.TurnHistory.SuccessfulHQRun());

            AddPlayAbility().Instruction()
                .Targets_RunnerPicksOneOf(data => data.GameState.GetRezzedIce())
                .Effects((data) => new DerezEffect(data.GetTarget()));
        }
    }
}
