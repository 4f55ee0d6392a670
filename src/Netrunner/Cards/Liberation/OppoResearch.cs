/*
 * Playable only if last turn's history shows a stolen agenda or a Corporation card trashed by the
 * Runner. Playing it gives the Runner 2 tags. A second play ability, gated by Threat at level 3,
 * lets the Corporation pay 5 credits for 2 more tags.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class OppoResearch : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data =>
            {
                var stolenAgendaHistory = data.GameState.LastTurnHistory.Any<AgendaStolenRecord>();
                var runnerTrashedCorpHistory = data.GameState.LastTurnHistory
                                                   .Any<TrashRecord>(r => r.IsAttributedToPlayer(PlayerSide.Runner)
                                                             && r.TrashedCard.Info.Side == PlayerSide.Corporation);
                return stolenAgendaHistory || runnerTrashedCorpHistory;
            });

            AddPlayAbility().Instruction().Effects(data => new TagsEffect(2));
            // The second play ability adds its tags only if the nested 5-credit cost is paid.
            CardDefinitionUtilities.Threat(AddPlayAbility(), 3)
                                   .Instruction_NestedCreditCost(5)
                                   .IfPaid()
                                   .Instruction()
                                   .Effects(data => new TagsEffect(2));
        }
    }
}
