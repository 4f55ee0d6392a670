/*
 * For a click, hosts this card on the outermost ice of HQ, R&D or Archives. After each successful
 * run while it is hosted on ice, it moves one position inward, or is trashed when already on the
 * innermost ice.
 */
using Netrunner.Engine;
using System.Collections.Generic;
using System.Linq;
namespace Netrunner.Cards.Spin
{
    [IncompleteCardImplementation("Need the RTA. Not sure how to make that and the trashing happen atomically")]
    public class Pawn : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddPaidAbility(Costs.ONE_CLICK).Instruction(), GetValidOutermostIceOnCentrals).Effects(data => new HostCardEffect(data.SourceCard, data.GetTarget(), true));
            // Example: hosted on Ice[2], the "move" branch rehosts onto Ice[1]; when hosted on
            // Ice[0], CanMoveInward is false and "promote" runs instead, so index - 1 never drops
            // below zero.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(data => data.SourceCard.HostParent != null && data.SourceCard.HostParent.IsIce).Instruction().Goto(data => CanMoveInward(data) ? "move" : "promote")
                .Instruction().Label("move").Instruction().Effects(data => { CardInstance source = data.SourceCard.HostParent; Server server = source.Server; int index = server.Ice.IndexOf(source); CardInstance replacement = server.Ice[index - 1]; return new HostCardEffect(data.SourceCard, replacement, true); })
                .Goto(_ => "end").Instruction().Label("promote").Instruction().Effects(data => new TrashEffect(data.SourceCard, false));
        }

        /// <summary>
        /// Takes the last ice of each central server, drops servers with no ice, and keeps only ice
        /// the game state accepts as a host for this card.
        /// </summary>
        private IEnumerable<CardInstance> GetValidOutermostIceOnCentrals(AbilityInvocationData data)
        {
            return new List<CardInstance>() { data.GameState.HQ.Ice.LastOrDefault(), data.GameState.RnD.Ice.LastOrDefault(), data.GameState.Archives.Ice.LastOrDefault() }.Where(c=> c != null).Where(ice => data.GameState.IsValidHostRelationship(data.SourceCard, ice)).ToList();
        }

        private bool CanMoveInward(AbilityInvocationData data)
        {
            return data.GameState.GetServerByCardInstance(data.SourceCard.HostParent).Ice[0] != data.SourceCard.HostParent;
        }
    }
}
