/*
 * Defines an ice with three subroutines: an optional Corp draw passed with a check that R&D has
 * any card, an optional shuffle of one HQ or Archives card into R&D, and end the run.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
    public class Sleipnir : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_OptionalEffect(AddSubroutineAbility("You may draw 1 card."),
                PlayerSide.Corporation, "draw", "Draw 1 card",
                data => new DrawCardsEffect(PlayerSide.Corporation, 1), data => data.GameState.RnD.Deck.Any());



            // The target pool joins the HQ hand and then the Archives discard into one list, so
            // the Corp picks from both zones in a single choice. The Decline option is an empty
            // instruction.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("You may shuffle 1 card from HQ or Archives into R&D.").Instruction().Options().Option("Shuffle 1 card from HQ or Archives into R&D.").Instruction(), data => 
                data.GameState.HQ.Hand.Concat(data.GameState.Archives.Discard).ToList()).Effects(data => new ShuffleCardsIntoZoneEffect(data.GetTarget(), CardInstanceZoneType.RnD)).
                Option("Decline").Instruction();

            Subroutine_EndTheRun();
        }

    }
}
