/*
 * Defines one card's rules: it marks a server at the start of each Runner turn. On the first
 * successful run on the marked server, it adds 1 HQ access if the marked server is HQ. Otherwise
 * it breaches HQ when the run ends.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Virtuoso : CardRules
    {
        public override void OnInstantiate()
        {
            // Noninteractive auto-trigger, so the mark is picked without a player prompt.
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin)
                .AutoTrigger(AutoTriggerStep.Noninteractive)
                .Instruction()
                .Effects(data=> new IdentifyMarkEffect());

            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition(HasNotSuccessfullyRunMarkAndRunIsOnMark)
                .Instruction()
                .InstructionCondition(data => data.GameState.CurrentServer is HQ)
                .Effects(data=>new StateCreationEffect(ModifyAccessAmountState.AgainstHQ(1), RulesScope.Run))
                .Instruction()
                .InstructionCondition(data=>data.GameState.CurrentServer is not HQ)
                .Effects(data=>new SpawnDelayedTriggerEffect(RulesScope.Run, data, CreateVirtuosoDelayedTrigger));
        }

        /// <summary>
        /// The FireOnce delayed trigger breaches HQ once, after the run that spawned it ends.
        /// </summary>
        private Ability CreateVirtuosoDelayedTrigger()
        {
            return CreateDelayedTrigger(EventTrigger.OnRunEnded, TriggerPersistence.FireOnce)
                .Instruction()
                .Effects(data => new BreachServerEffect(data.GameState.HQ));
        }

        /// <summary>
        /// True when the run is on the marked server and no earlier RunEndRecord shows a successful
        /// run ending there.
        /// </summary>
        private bool HasNotSuccessfullyRunMarkAndRunIsOnMark(AbilityInvocationData data)
        {
            return data.GameState.CurrentServer == data.GameState.MarkedServer
                && !data.GameState.TurnHistory.Any<RunEndRecord>(r => r.SuccessState == RunSuccessState.Successful && r.FinalTarget == data.GameState.MarkedServer);
        }
    }
}
