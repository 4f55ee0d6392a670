/*
 * Builds this agenda's optional score trigger as a labeled sequence of instructions. The
 * Corporation picks HQ, R&D or Archives, with an option enabled only if that zone holds an agenda,
 * and reveals one agenda from it to the Runner. It then chooses HQ or R&D as the card's
 * destination. Every search branch jumps to the shared "destination" label, whose effect finds the
 * card either as the picked target or as the R&D search result. A separate static ability applies
 * a -1 WorthPointsInRunnerScoreAreaState at all times.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.VantagePoint {
  public class LetThemDream : CardRules
  {
    public override void OnInstantiate() {
      // The Goto after the first choice maps index 0 to search_hq and 1 to search_rnd; any other
      // index falls to search_archives. Each branch ends by jumping to "destination", so the
      // branches after it are skipped.
      AddTriggeredAbility(EventTrigger.OnScore)
          .TriggerCondition_ThisCard()
          .Optional()
          .Instruction()
          .Choice("location_choice", data => new SelectSimpleOptionRequest() {
              DecidingPlayer = PlayerSide.Corporation,
              Minimum = 1,
              Maximum = 1,
              Options = new System.Collections.Generic.List<string>() {
                "Search HQ",
                "Search R&D",
                "Search Archives"
              },
              EnabledOptions = new System.Collections.Generic.List<bool>() {
                data.GameState.HQ.Hand.Any(c => c.Info.Type == CardType.Agenda),
                data.GameState.RnD.Deck.Any(c => c.Info.Type == CardType.Agenda),
                data.GameState.Archives.Discard.Any(c => c.Info.Type == CardType.Agenda)
              }
          })
          .Goto(data =>
            data.GetSimpleOptionChoice("location_choice") == 0 ? "search_hq" :
            data.GetSimpleOptionChoice("location_choice") == 1 ? "search_rnd" :
            "search_archives")
          .Instruction()
          .Label("search_hq")
          .Targets_CorpPicksOneOf(
            data => data.GameState.HQ.Hand.Where(c => c.Info.Type == CardType.Agenda).ToList()
          )
          .Effects(data => new RevealEffect(PlayerSide.Runner, data.GetTarget()))
          .Goto(_ => "destination")
          .Instruction()
          .Label("search_rnd")
          .Instruction_SearchDeckForOneCard(
            (data, card) => card.Info.Type == CardType.Agenda
          )
          .Instruction()
          .InstructionCondition(data => data.SearchedCards.Any())
          .Effects(data => new RevealEffect(PlayerSide.Runner, data.SearchedCards.Single()))
          .Goto(_ => "destination")
          .Instruction()
          .Label("search_archives")
          .Targets_CorpPicksOneOf(
            data => data.GameState.Archives.Discard.Where(c => c.Info.Type == CardType.Agenda).ToList()
          )
          .Effects(data => new RevealEffect(PlayerSide.Runner, data.GetTarget()))
          .Goto(_ => "destination")
          .Instruction().Label("destination")
          .Choice("dest_choice", data => new SelectSimpleOptionRequest() {
              DecidingPlayer = PlayerSide.Corporation,
              Minimum = 1,
              Maximum = 1,
              Options = new System.Collections.Generic.List<string>() {
                "Add to HQ",
                "Add to bottom of R&D"
              },
              EnabledOptions = new System.Collections.Generic.List<bool>() {
                true,
                true
              }
          })
          .Effects(data => {
                // The HQ and Archives branches set a target, but the R&D branch only fills
                // SearchedCards, so that is the fallback. If neither holds a card, for example
                // when the deck search found none, no effect is returned.
                var targeted = data.GetTargetOrNull() ?? data.SearchedCards.SingleOrDefault();
                if (targeted is null)
                  return null;
                // Option 0 is "Add to HQ" and option 1 is "Add to bottom of R&D", matching the
                // order of the Options list above.
                var hq = data.GetSimpleOptionChoice("dest_choice") == 0;
                // A card picked from HQ and sent to HQ needs no move, so no effect is produced.
                if (hq && targeted.Zone == CardInstanceZoneType.HQ)
                  return null;
                if (!hq)
                  return new MoveCardsEffect(targeted, CardInstanceZoneType.RnD);
                return new MoveCardsEffect(targeted, CardInstanceZoneType.HQ);
          });

      // This static ability is added apart from the score trigger and does not depend on it.
      AddStaticAbility_AlwaysActive(
          card => new WorthPointsInRunnerScoreAreaState(-1)
      );
    }
  }
}
