/*
 * Gives the card a paid ability whose cost is X credits plus trashing this card. The Corp picks
 * one rezzed ice protecting this card's server, and that ice gets +X strength until the end of the
 * turn.
 */
using System.Linq;

using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class CorporateTroubleshooter : CardRules
    {
        public override void OnInstantiate()
        {
        var ability = AddPaidAbility(new Costs
            {
                XCredits = _ => true,
                TrashThis = true
            })
            .Description("Choose 1 rezzed piece of ice protecting this server. That ice gets +X strength for the remainder of the turn.");

            // The condition and the target list both filter for rezzed ice in this server, so when
            // the condition holds the Corp always has at least one ice to pick.
            ability.AbilityCondition(data => data.SourceCard.Server.Ice.Any(ci => ci.CardState == CardState.Rezzed))
                .Instruction()
                .Targets_CorpPicksOneOf(data => data.SourceCard.Server.Ice.FindAll(ci => ci.CardState == CardState.Rezzed))
                .Effects(data => StateCreationEffect.CreateStrengthMod(RulesScope.Turn, data.X, data.GetTarget()));
        }
    }
}
