/*
 * Defines a card with two ways to gain power counters: one counter whenever damage is dealt, and
 * one whenever the Corporation trashes a group that includes a card from HQ. At the start of the
 * Corporation's turn it may spend 2 power counters. It then looks at the top 3 cards of R&D,
 * trashes one of them and moves the rest to HQ.
 */
using Netrunner.Engine;
using System.Collections.Generic;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Elevation
{
    public class AUCoTheGoldStandardinClones : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnDamage), CounterType.Power, 1);
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnGroupTrashed)
                .TriggerCondition(data => data.TriggerParameters.OriginalCardList.Any(c => c.Zone == CardInstanceZoneType.HQ))
                .TriggerCondition(data => data.TriggerParameters.IsTrashBySide(PlayerSide.Corporation)), CounterType.Power, 1);
            // The look is skipped when R&D is empty. The target list is the set of cards just
            // looked at, so the trashed card always comes from that set. The remaining cards go to
            // HQ.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(EventTrigger.OnCorpTurnBegin), data => new Costs() { PowerCounters = 2 })
                .IfPaid().Instruction().Effects(data => new LookAtCardEffect(data.GameState.RnDTop(3), PlayerSide.Corporation, false))
                .Instruction().InstructionCondition(data => data.GameState.RnD.Deck.Any()), data => CardsLookedAt(data)).Effects(data => 
                new RulesEffect[] { new TrashEffect(data.GetTarget()), 
                    new MoveCardsEffect(CardsLookedAt(data).Where(e => e != data.GetTarget()).ToList(), CardInstanceZoneType.HQ) });
        }

        private List<CardInstance> CardsLookedAt(AbilityInvocationData data)
        {
            // Single() throws unless CorpLookedAt holds exactly one entry, so this relies on the
            // look effect having recorded a single set.
            return data.GameState.CorpLookedAt.Values.Single();
        }
    }
}
