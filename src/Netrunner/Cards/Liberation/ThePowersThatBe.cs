/*
 * Defines four corp cards built from triggered and paid abilities. One offers a free install from
 * HQ or Archives on the OnOtherScored trigger. One grants a click when the corp repeats the same
 * action for the third time in a turn. One offers a turn-start install that cannot be scored that
 * turn, then an optional self-derez that derezzes another card. One collects power counters when
 * other cards are rezzed and spends them on credits or on trashing a runner resource.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class ThePowersThatBe : CardRules
    {
        public override void OnInstantiate()
        {
            // Candidates are HQ cards followed by the Archives discard; each becomes an
            // InstallCorp action with IgnoreAllCosts, and the appended PassPriority action keeps
            // the install optional.
            AvailableAction[] RTAs(AbilityInvocationData data)
            {
                var cards = new List<CardInstance>();
                cards.AddRange(data.GameState.HQ.Hand);
                cards.AddRange(data.GameState.Archives.Discard);
                return cards.Select(ci => new AvailableAction()
                { Type = PlayerActionType.InstallCorp, Card1 = ci, IgnoreAllCosts = true })
                    .Append(new AvailableAction() { Type = PlayerActionType.PassPriority }).ToArray();
            }

            var b = AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnOtherScored });
            b.Instruction().ResolutionTimeActions(RTAs,
                "You may install 1 card from HQ or Archives, ignoring all costs.");
        }
    }

    /// <summary>
    /// After each finished action, grants the corp 1 click if that action was repeated for the
    /// third time.
    /// </summary>
    public class WageWorkers : CardRules
    {
        public override void OnInstantiate()
        {
            var b = AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnActionFinished });
            b.AbilityCondition(CorpTookLastActionExactlyThreeTimes);
            b.Instruction().Effects(data => new GainClicksEffect(PlayerSide.Corporation, 1));
        }

        /// <summary>
        /// Counts the latest ActionTakenRecord plus every earlier one that ActionsAreTheSame
        /// matches; with history A, B, A, A the count is 3 and the click is granted, while a fourth
        /// A makes 4 and grants nothing.
        /// </summary>
        private bool CorpTookLastActionExactlyThreeTimes(AbilityInvocationData data)
        {
            // Only actions finished by the corporation are counted.
            if (data.TriggerParameters.Player != PlayerSide.Corporation) return false;

            var corpCardActions = data.GameState.TurnHistory.OfType<ActionTakenRecord>();
            var lastAction = corpCardActions.Last().ActionTaken;

            int count = 1;
            for (int i = 0; i < corpCardActions.Count - 1; i++)
            {
                var action = corpCardActions[i].ActionTaken;
                if (AvailableAction.ActionsAreTheSame(lastAction, action))
                {
                    count += 1;
                }
            }

            return count == 3;
        }
    }

    /// <summary>
    /// Offers the corp an install from HQ at turn start and blocks scoring of the installed card
    /// that turn. When this card's server has no ice, it offers to derez this card and then derez
    /// another rezzed card.
    /// </summary>
    public class WarmReception : CardRules
    {
        public override void OnInstantiate()
        {
            // ConfirmNoRez not happening before start of turn
            ConfirmNoRezBeforeStartOfTurn = true;

            // If the corp passes, no InstallRecord exists and the scoring ban is skipped;
            // otherwise the recorded card becomes the state's source, and the predicate blocks
            // scoring only when the card to score is that source.
            Ability derezAbility = AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnCorpTurnBegin })
                .Instruction().ResolutionTimeActions(data =>
                {
                    var cards = new List<CardInstance>();
                    cards.AddRange(data.GameState.HQ.Hand);
                    return cards.Select(ci => new AvailableAction()
                    { Type = PlayerActionType.InstallCorp, Card1 = ci }).Append(new AvailableAction()
                    { Type = PlayerActionType.PassPriority }).ToArray();
                }, null)
                .Instruction().InstructionCondition(data => data.ResolutionHistory.Any<InstallRecord>())
                .Effects(data => new StateCreationEffect(new CannotScoreAgendasState(pData =>
                    pData.CardToScore == pData.CardSource), RulesScope.Turn,
                data.ResolutionHistory.OfType<InstallRecord>().Single().InstalledCard))
                .Instruction().InstructionCondition(data => !data.SourceCard.Server.Ice.Any()).
                NestedEffectCost(new Costs.EffectCost()
                {
                    EffectsFunc = (data, cards) => new List<RulesEffect>(){
                        new DerezEffect(data.SourceCard)
                    }
                }).IfPaid().Instruction();

            // The target is attached after IfPaid, so a rezzed corp card is derezzed only if this
            // card was derezzed as the cost.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(
                derezAbility, data => data.GameState.GetInstalledCorpCards().Where(card => card.IsRezzed))
                    .Effects(data => new DerezEffect(data.GetTarget()));
        }
    }

    /// <summary>
    /// Gains a power counter whenever another card is rezzed. Click plus 1 counter gives 3 credits,
    /// and click plus 5 counters gives 6 credits and trashes a runner resource.
    /// </summary>
    public class WorkingPrototype : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnOtherRezzed }),
                CounterType.Power, 1);

            // Make 3 cred
            var standardEffect = AddPaidAbility(new Costs()
            {
                Clicks = 1,
                PowerCounters = 1
            }).Instruction();
            standardEffect.Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 3));

            var trashResourceEffect = AddPaidAbility(new Costs()
            {
                Clicks = 1,
                PowerCounters = 5
            }).Instruction();
            // The credits come from the first instruction; the chained target instruction then
            // moves the resource the corp picks to the heap.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(trashResourceEffect.Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 6)).Instruction(),
                data => data.GameState.GetInstalledRunnerCards().Where(card => card.Info.Type == CardType.Resource))
                    .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Heap, true));
        }
    }
}
