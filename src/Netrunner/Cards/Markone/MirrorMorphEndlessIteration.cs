/*
 * Sets up a Corp identity that rewards taking three different actions in a turn. After an action
 * finishes, the condition checks for exactly three Corp action records this turn, all different
 * from one another. If they are, the Corp may gain 1 credit or take one more action. The
 * resolution-time action list offers only actions unlike any already taken, plus a pass.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Markone
{

    public class MirrorMorphEndlessIteration : CardRules
    {

        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnActionFinished).AbilityCondition(IsThirdDistinctCorpAction).Optional()
                .Instruction().Options().Option("Gain 1[credit]")
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 1)).Option("Take another different action")
                .Instruction()
                .ResolutionTimeActions(MirrorMorphFreeActionRTA);
        }

        private bool IsThirdDistinctCorpAction(AbilityInvocationData data)
        {
            // Actions by the Runner never qualify.
            if (data.TriggerParameters.Player != PlayerSide.Corporation) { return false; }

            var priorActionsTaken = data.GameState.TurnHistory.OfType<ActionTakenRecord>();
            // Exactly three records are needed. A fourth action therefore does not retrigger, and
            // the fixed indexes below stay in range.
            if (priorActionsTaken.Count != 3) { return false; }
            var action1 = priorActionsTaken[0].ActionTaken;
            var action2 = priorActionsTaken[1].ActionTaken;
            var action3 = priorActionsTaken[2].ActionTaken;

            // Checks all three pairs. For example, credit, draw and install qualify, while credit,
            // credit and install fail on the first pair.
            return !AvailableAction.ActionsAreTheSame(action1, action2) && !AvailableAction.ActionsAreTheSame(action1, action3) && !AvailableAction.ActionsAreTheSame(action2, action3);
        }

        private AvailableAction[] MirrorMorphFreeActionRTA(AbilityInvocationData data)
        {
            var taken = (data.GameState.TurnHistory.OfType<ActionTakenRecord>().Select(r => r.ActionTaken)).ToList();
            // Draws and purges already taken this turn are found by comparing the activated
            // ability with the basic-action abilities, and these flags gate their candidates
            // directly.
            var drawTaken = taken.Any(t => t.Type == PlayerActionType.Activate && t.Ability == data.GameState.BasicAction_CorpDraw);
            var purgeTaken = taken.Any(t => t.Type == PlayerActionType.Activate && t.Ability == data.GameState.BasicAction_PurgeVirusCounters);

            List<AvailableAction> candidates = new List<AvailableAction>();
            candidates.Add(new AvailableAction {Type = PlayerActionType.ClickForCredit});
            // Drawing is offered only when R&D has a card, and purging only when the Corp has at
            // least 2 clicks left.
            if (!drawTaken && data.GameState.RnD.Deck.Count > 0)
                candidates.Add(new AvailableAction { Type = PlayerActionType.ClickToDraw });
            if (!purgeTaken && data.GameState.GetRemainingClicks(PlayerSide.Corporation) >= 2)
                candidates.Add(new AvailableAction { Type = PlayerActionType.Purge });
            foreach (var card in data.GameState.HQ.Hand.Where(ci => ci.CorpInstallable))
                candidates.Add(new AvailableAction {Type = PlayerActionType.InstallCorp, Card1 = card});
            foreach (var op in data.GameState.HQ.Hand.Where(ci => ci.Info.Type == CardType.Operation))
                candidates.Add(new AvailableAction {Type = PlayerActionType.PlayEventOrOp, Card1 = op});
            // Removes any candidate that matches an action already taken. PassPriority is always
            // appended, so the returned list is never empty and the Corp can decline.
            return candidates.Where(c => !taken.Any(t => AvailableAction.ActionsAreTheSame(t,c))).Append(new AvailableAction { Type = PlayerActionType.PassPriority }).ToArray();
        }

    }

}
