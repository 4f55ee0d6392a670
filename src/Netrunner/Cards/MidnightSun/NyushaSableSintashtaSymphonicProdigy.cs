/*
 * Identifies a mark automatically at the start of each Runner turn. It then grants the Runner one
 * click on a successful run against the marked server, as long as the turn history has no earlier
 * successful run ending there.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class NyushaSableSintashtaSymphonicProdigy : CardRules
    {
        public override void OnInstantiate()
        {
            // Noninteractive auto-trigger, so the mark is set without prompting anyone.
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin)
                .AutoTrigger(AutoTriggerStep.Noninteractive)
                .Instruction()
                .Effects(data => new IdentifyMarkEffect());

            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition(HasNotSuccessfullyRunMarkAndRunIsOnMark)
                .Instruction()
                .Effects(data => new GainClicksEffect(PlayerSide.Runner, 1));
        }

        /// <summary>
        /// True when the current server is the marked server and no successful run-end record in
        /// this turn's history has the mark as its final target.
        /// </summary>
        private bool HasNotSuccessfullyRunMarkAndRunIsOnMark(AbilityInvocationData data)
        {
            return data.GameState.CurrentServer == data.GameState.MarkedServer
                && !data.GameState.TurnHistory.Any<RunEndRecord>(r => r.SuccessState == RunSuccessState.Successful && r.FinalTarget == data.GameState.MarkedServer);
        }
    }
}
