/*
 * These rules cover four cards. MCA Austerity Policy is a Corp card that spends clicks to take
 * Runner clicks later and can be trashed for extra Corp clicks. Mad Dash is a Runner run event
 * that scores itself after a steal. Tithonium is an ice that refuses hosted cards and trashes
 * programs and resources. Audacity is a Corp operation that trades a trashed HQ for advancement
 * counters.
 */
using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.RedSand
{
    public class MCAAusterityPolicy : CardRules
    {
        public override void OnInstantiate()
        {
            // Each use places a power counter and spawns a delayed trigger that fires once, at the
            // Runner's next turn start, to remove one click. OncePerTurn allows only one use per
            // turn.
            AddPaidAbility(Costs.ONE_CLICK)
                .Description(
                    "Place 1 power counter on MCA Austerity Policy. When the Runner's next turn " +
                    "begins, he or she loses a click. Use this ability only once per turn."
                )
                .Instruction_PlaceCountersOnThis(CounterType.Power, 1)
                .Instruction()
                .Effects(data =>
                    new SpawnDelayedTriggerEffect(RulesScope.None, data, () =>
                        CreateDelayedTrigger(EventTrigger.OnRunnerTurnBegin, TriggerPersistence.FireOnce)
                        .Instruction()
                        .Effects(dtData => new LoseClicksEffect(PlayerSide.Runner, 1))
                    )
                )
                .OncePerTurn();

            // This needs 3 power counters, a click and trashing the card. The first ability builds
            // the counters up at one per turn.
            AddPaidAbility(new Costs{Clicks = 1, TrashThis = true, PowerCounters = 3})
                .Description("Gain 4 clicks")
                .Instruction()
                .Effects(data => new GainClicksEffect(PlayerSide.Corporation, 4));
        }
    }

    public class MadDash : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction_RunAnyServer();

            AddTriggeredAbility(EventTrigger.OnRunEnded)
                .Instruction()
                .Effects(MeatDamageOrAddToScore);

            // Mad Dash is worth 1 agenda point while in the Runner's score area.
            AddStaticAbility_AlwaysActive(card => new WorthPointsInRunnerScoreAreaState(1));

            RulesEffect MeatDamageOrAddToScore(AbilityInvocationData data)
            {
                // The latest RunStartRecord marks the current run, so only a steal during this run
                // counts. A steal moves Mad Dash to the score pile; otherwise the Runner takes 1
                // meat damage.
                var runStartTimestamp = data.GameState.TurnHistory.OfType<RunStartRecord>().Last().Timestamp;

                if (data.GameState.TurnHistory.OfType<AgendaStolenRecord>().Any(r => r.Timestamp > runStartTimestamp))
                {
                    return new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.RunnerScorePile);
                }
                else
                {
                    return new DamageEffect(1, DamageType.Meat);
                }
            }
        }
    }

    public class Tithonium : CardRules
    {
        /// <summary>
        /// This returns true for every card, so nothing can be hosted on this ice.
        /// </summary>
        public override bool CannotHostCard(CardInstance card)
        {
            return true;
        }

        public override void OnInstantiate()
        {
            // Two program-trashing subroutines come before the resource subroutine. In that one,
            // the Corp picks a resource from the rig, trashes it and ends the run.
            Subroutine_TrashOneProgram();
            Subroutine_TrashOneProgram();

            AddSubroutineAbility("Trash 1 resource and end the run.")
                .Instruction()
                .Targets_CorpPicksOneOf(data =>
                    data.GameState.Rig.FindAll(ci => ci.Info.Type == CardType.Resource)
                )
                .Effects(data => new RulesEffect[]
                {
                    new TrashEffect(data.GetTarget()),
                    new EndTheRunEffect()
                });
        }
    }
    
    public class Audacity : CardRules
    {
        public override void OnInstantiate()
        {
            // The card requires at least two cards in HQ besides Audacity itself.
            AddPlayCondition(data =>
                data.GameState.HQ.Hand.Count(c => c != data.SourceCard) >= 2);
            
            // All of HQ is trashed first. Then the Corp picks 0 to 2 advanceable cards, with
            // duplicates allowed.
            AddPlayAbility()
                .Instruction()
                .Effects(data => new TrashEffect(data.GameState.HQ.Hand, true))
                .Instruction()
                .Targets(data =>
                    new TargetDefinition
                    {
                        ChoosingPlayer = PlayerSide.Corporation,
                        Min = 0, Max = 2,
                        ValidTargets = data.GameState.GetAdvanceableCards(),
                        AllowDuplicates = true
                    })
                .Effects(data =>
                {
                    var targets = data.GetTargetList();
                    // One target gets 2 counters and two targets get 1 each, so picking the same
                    // card twice still totals 2. Zero targets yield an empty effect array.
                    var counters = targets.Count switch
                    {
                        1 => 2,
                        2 => 1,
                        _ => 0
                    };

                    return targets
                        .Select(t => new MoveCounterEffect(counters, CounterType.Advancement, null, t))
                        .ToArray();
                });
        }
    }
}
