/*
 * Defines a card with a trash-cost paid ability, usable during access, that trashes the accessed
 * card when it is not an agenda and then draws one card for the Runner.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Magnet;

public class Gourmand : CardRules
{
    public override void OnInstantiate()
    {
        // The draw is gated on a TrashRecord in the resolution history, so when an agenda is
        // accessed the trash step is skipped and no card is drawn.
        AddPaidAbility(Costs.TRASH)
            .Description("Trash the non-agenda card you are accessing. If you do, draw 1 card")
            .Access()
            .Instruction()
                .InstructionCondition(data => data.GameState.AccessedCard?.Info?.Type != CardType.Agenda)
                .Effects(data => new TrashEffect(data.GameState.AccessedCard))
            .Instruction()
                .InstructionCondition(data => data.ResolutionHistory.Any<TrashRecord>())
                .Effects(data => new DrawCardsEffect(PlayerSide.Runner, 1));
    }
}
