/*
 * Defines ice with three subroutines. The first has the Corporation draw 1 card and optionally put
 * 1 HQ card onto R&D. The second does 1 net damage and gives 1 tag. The third does 2 net damage.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;
using System.Collections.Generic;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Elevation  
{
    public class Empiricist : CardRules
    {
        public override void OnInstantiate()
        {
            // Choosing Decline (option index 1) jumps to the "end" label and skips the move. The
            // add option is disabled while HQ is empty, so the target step only runs when HQ has a
            // card to pick.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility(" Draw 1 card. You may add 1 card from HQ to the top of R&D.")
                .Instruction().Effects((_) => new DrawCardsEffect(PlayerSide.Corporation, 1))
                .Instruction().Choice(data => new SelectSimpleOptionRequest()
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    Minimum = 1,
                    Maximum = 1,
                    Options = new List<string>() { "Add 1 card from HQ to the top of R&D", "Decline" },
                    EnabledOptions = new List<bool>() { data.GameState.HQ.Hand.Any(), true }
                }).Goto(data => data.GetSimpleOptionChoice() == 1 ? "end" : "")
                .Instruction(),
                data => data.GameState.HQ.Hand).Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.RnD, true));

            CardDefinitionUtilities.Instruction_Damage(AddSubroutineAbility("Do 1 net damage. Give the Runner 1 tag."), 1, DamageType.Net)
                .Instruction().Instruction().Effects((_) => new TagsEffect(1));

            Subroutine_Damage(2, DamageType.Net);
        }
    }
}
