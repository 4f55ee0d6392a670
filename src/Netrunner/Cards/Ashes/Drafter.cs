/*
 * Defines an ice with two subroutines. The first lets the Corp move up to one card from Archives
 * into HQ. The second offers, at resolution time, a cost-free install of any Corp-installable card
 * from HQ or Archives, or a pass.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Drafter : CardRules
    {
        // [Subroutine] You  may add 1 card from Archives to HQ.
        // [Subroutine] You may install 1 card from Archives or HQ, ignoring all costs.     
        public override void OnInstantiate()
    {
        CardDefinitionUtilities.Targets_CorpPicksUpToOneOf(AddSubroutineAbility("You may add 1 card from Archives to HQ.")
        .Instruction(), (data) => data.GameState.Archives.Discard)
            .Effects((data) =>
            {
                // The target list is empty when the Corp declines or Archives is empty. The null
                // effect then does nothing.
                if (!data.GetTargetList().Any())
                {
                    return null;
                }
                return new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.HQ);
            });

        // Builds the choice menu for the second subroutine when it resolves.
        AvailableAction[] RTA_DrafterInstall(AbilityInvocationData data) {
            var installableCards = new List<CardInstance>();
            // HQ cards are listed before Archives cards. Only cards flagged as Corp-installable
            // are offered.
            installableCards.AddRange(Enumerable.Where(data.GameState.HQ.Hand, (ci) => ci.CorpInstallable));
            installableCards.AddRange(Enumerable.Where(data.GameState.Archives.Discard, (ci) => ci.CorpInstallable));
            // Each candidate becomes one InstallCorp action with IgnoreAllCosts set, so no credits
            // are charged.
            return Enumerable.ToArray(
                Enumerable.Append(
                    Enumerable.Select(installableCards, (ci) => new AvailableAction()
                    {
                        Type = PlayerActionType.InstallCorp,
                        Card1 = ci,
                        IgnoreAllCosts = true,
                    })
                    , new AvailableAction()
                    {
                        Type = PlayerActionType.PassPriority
                    }));
        }

        AddSubroutineAbility("You may install 1 card from Archives or HQ, ignoring all costs.")
        .Instruction().ResolutionTimeActions(RTA_DrafterInstall, null);

}
}
}
