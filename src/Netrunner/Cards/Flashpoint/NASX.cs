/*
 * These rules cover a Corp card and three Runner cards. NASX earns 1 credit at each Corp turn
 * start. It can bank up to 2 credits as power counters whenever the Corp gains credits from
 * another card, and it can be cashed out by trashing it. DeucesWild lets the Runner choose two of
 * four modes, and EnPassant trashes unrezzed ice passed during the latest run. OntheLam must be
 * hosted on a resource and trashes itself to prevent tags or damage.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Flashpoint
{
    public class NASX : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;
            // This gains 1 credit at each Corp turn start, resolved as an automatic trigger in the
            // GainCredits step.
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
                .AutoTrigger(AutoTriggerStep.GainCredits)
                .Instruction()
                .Effects(_ => new GainCreditsEffect(PlayerSide.Corporation, 1));
            
            // The condition skips credit gains with no recorded source and gains caused by NASX
            // itself, so its own turn-start credit cannot feed its counters. The nested cost lets
            // the Corp pay X credits with X capped at 2. Paying moves X power counters onto NASX,
            // with null passed as the counter origin.
            AddTriggeredAbility(EventTrigger.OnCreditsGained)
                .Optional()
                .TriggerCondition(data =>
                    data.TriggerParameters.Player == PlayerSide.Corporation &&
                    data.TriggerParameters.EffectSource?.Source != null &&
                    data.TriggerParameters.EffectSource.Source != data.SourceCard
                )
                .Instruction_NestedCost(_ => new Costs{XCredits = ctx => ctx.CandidateX <= 2})
                .IfPaid().Instruction()
                .Effects(data => new MoveCounterEffect(data.X, CounterType.Power, null, data.SourceCard));

            // The cost is a click plus trashing NASX, and the payout is twice the counter count.
            // For example, 3 power counters give 6 credits.
            AddPaidAbility(new Costs{Clicks = 1, TrashThis = true})
                .Description("Gain 2{credit} for each power counter on NASX.")
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2 * data.SourceCard.PowerCounters));
        }
    }

    /// <summary>
    /// The last mode chains two instructions: the Runner exposes an installed ice they pick, then
    /// makes a run on any server.
    /// </summary>
    public class DeucesWild : CardRules
    {
        public override void OnInstantiate()
        {
            // SelectionCount(2) makes the Runner pick two of the four modes below.
            AddPlayAbility()
                .Instruction()
                .Modes()
                .SelectionCount(2)
                .Mode("Gain 3{credit}.").Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 3))
                .Mode("Draw 2 cards.").Instruction()
                .Effects(data => new DrawCardsEffect(PlayerSide.Runner, 2))
                .Mode("Remove 1 tag.").Instruction()
                .Effects(data => new RemoveTagEffect(1))
                .Mode("Expose 1 piece of ice, then make a run.").Instruction()
                .Targets_RunnerPicksOneOf(data =>
                    data.GameState.GetInstalledCorpCards().Where(c => c.IsIce)
                ).Effects(data => new ExposeEffect(data.GetTarget()))
                .Instruction()
                .Instruction_RunAnyServer();
        }
    }

    public class EnPassant : CardRules
    {
        public override void OnInstantiate()
        {
            // The card is playable only if TurnHistory reports a successful run this turn.
            AddPlayCondition(data => data.GameState.TurnHistory.SuccessfulRun());
            AddPlayAbility()
                .Instruction()
                .Targets_RunnerPicksOneOf(data =>
                {
                    // Targets are anchored on the latest run start. Only ice passed after it (a
                    // later timestamp) that is still unrezzed is offered.
                    var rsr = data.GameState.TurnHistory.GetMostRecentRunStart();
                    return data.GameState.TurnHistory
                        .Where<IcePassedRecord>(r => r.Timestamp > rsr.Timestamp && !r.Ice.IsRezzed)
                        .Select(i => i.Ice)
                        .ToList();
                })
                .Effects(data => new TrashEffect(data.GetTarget(), true));
        }
    }

    public class OntheLam : CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            // Only a resource can host this card, and RequiresHost below makes a host mandatory.
            return target.Info.Type == CardType.Resource;
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;
            
            AddPaidAbility(Costs.TRASH)
                .Description("Avoid up to 3 tags.")
                .Prevention()
                .Instruction()
                .Effects(_ => new PreventTagsEffect(3));

            // The second trash option uses the damage-prevention interrupt. Each option is capped
            // at 3.
            PaidInterruptAbility_PreventDamage(Costs.TRASH, 3).Description("Prevent up to 3 damage.");
        }
    }
}
