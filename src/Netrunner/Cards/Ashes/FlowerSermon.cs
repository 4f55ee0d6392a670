using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Flower Sermon
    /// * Agenda {PointValues 3}
    /// Untranslated text from reference DB:  
    /// When you score this agenda, place 5 agenda counters on it...
    /// ... X Agenda counters: Reveal the top card of R&D. Draw 2 cards. Add 1 card in HQ to the top of R&D. Use this ability only once per turn.
    /// Template:
    /// When you score this agenda, place XXX1 agenda tokens on it. XXX1Agenda tokens: Reveal the top card of R&D. You may choose and draw XXX2 cards. Add 1 card in HQ to the top of R&D. Use this ability only once per turn.
    /// </summary>
    public class FlowerSermon : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore)
                .Instruction()
                .Effects(data => new PlaceAgendaCounterEffect(5));
            // Each use spends 1 agenda counter, so the 5 placed on score allow at most 5 uses, one
            // per turn.
            Ability activeAbility = AddPaidAbility(new Costs() { AgendaCounters = 1 })
                .Description("Reveal the top card of R&D. Draw 2 cards. Add 1 card from HQ to the top of R&D. Use this ability only once per turn.")
                .Instruction();
            // Order matters: reveal the top card of R&D, draw 2, then pick from HQ. The just-drawn
            // cards can be put back, and moveToFront true puts the pick on top of R&D.
            CardDefinitionUtilities
                .OncePerTurn(
                    CardDefinitionUtilities.Targets_CorpPicksOneOf(
                        activeAbility
                        .Effects(data => new RevealEffect(PlayerSide.Corporation, data.GameState.RnDTop(1)))
                        .Instruction()
                        .Effects(data => new DrawCardsEffect(PlayerSide.Corporation, 2))
                        .Instruction(),
                        data => data.GameState.HQ.Hand))
                .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.RnD, moveToFront: true));
        }
    }
}
