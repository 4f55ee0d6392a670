/*
 * Defines a card whose play ability offers four modes, two of which are selected: draw 2 cards,
 * gain 2 credits, install a non-agenda card from HQ, or gain a click. Each mode runs its own
 * instruction.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Ashes
{
    public class RedLevelClearance : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().Modes().SelectionCount(2)
            .Mode("Draw 2 cards.")
            .Instruction()
            .Effects(data => new DrawCardsEffect(PlayerSide.Corporation, 2))
            .Mode("Gain 2{credit}.")
            .Instruction()
            .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2))
            .Mode("Install up to 1 non-agenda card.")
            .Instruction().ResolutionTimeActions(InstallUpToOneNonAgendaCard)
            .Mode("Gain {click}.")
            .Instruction()
            .Effects(data => new GainClicksEffect(PlayerSide.Corporation, 1));
        }

        /// <summary>
        /// Offers an install for each non-agenda card in HQ, with no servers prohibited. An
        /// appended pass action lets the Corporation install nothing, which makes this "up to 1".
        /// </summary>
        private AvailableAction[] InstallUpToOneNonAgendaCard(AbilityInvocationData data)
        {
            return data.GameState.HQ.Hand.Where(ci=>ci.Info.Type != CardType.Agenda)
                .Select(ci => new AvailableAction(){ Type = PlayerActionType.InstallCorp, Card1 = ci  })
                .Append(new AvailableAction(){ Type = PlayerActionType.PassPriority })
                .ToArray();
        }
    }
}
