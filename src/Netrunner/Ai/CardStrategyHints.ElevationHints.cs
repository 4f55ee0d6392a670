/*
 * Registers per-card AI strategy hints, one card title per AddCardStrategyHint call, all inside
 * AddElevationHints. Each call's result takes a chain of configuration calls. Gates (OnlyPlayIf,
 * OnlyInstallIf, OnlyRezIf, OnlyActivateIf, OnlyScoreIf) decide whether an action may be taken,
 * and Provides/Modifies calls feed numeric estimates into planning. Choose* calls answer prompts
 * and pick cards, servers, numbers or actions. The lambdas only capture context accessors, so they
 * run later against whatever decision context the engine passes in, not during registration. Hints
 * do not depend on one another, so their order here carries no logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Cards;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        //==============================================================
        // Elevation
        //==============================================================
        void AddElevationHints()
        {
            // Picks the first offered card on the Runner side, or null when none is offered.
            AddCardStrategyHint("Ryō \"Phoenix\" Ōno: Out of the Ashes")
                .ChooseCard(h => h.AvailableCards.FirstOrDefault(x => x.Side == Side.Runner));

            // The play gate returns false for every input; the remaining hooks pick the tutored
            // card and judge whether it is worth keeping. The card pick is the available card with
            // the smallest default click cost, and a card with no entry counts as 0. The keep test
            // checks only the chosen card when there is one, otherwise whether any offered card
            // forms a good icebreaker combo for the Runner.
            AddCardStrategyHint("Scrounge").CanUse(For.IcebreakerTutor)
                .OnlyPlayIf(_ => false)
                .ChooseCard(h => h?.AvailableCards.MinBy(x => x.GetEntry()?.DefaultClickCost(false) ?? 0))
                .ChooseResolutionTimeAction(h => h.AvailableActions.FirstOrDefault(x =>
                    x.ActionType is IcebreakerTutorAbilityChoiceActionType && x.PlayTargeting?.InHand == h.ChosenCard?.Id))
                .IsWorthKeepingIf(h => h.ChosenCard switch
                {
                    { } chosen => chosen.GetIcebreaker().IsGoodIcebreakerCombo()(h.Game.GetPlayer(Side.Runner)),
                    _ => h.AvailableCards.Any(x => x.GetIcebreaker().IsGoodIcebreakerCombo()(h.Game.GetPlayer(Side.Runner))),
                });

            // Activation needs at least one condition of type IMaintainsCreditCondition, since the
            // predicate accepts any instance. The resolution step takes the first credit-gain
            // action of this card's type, or null.
            AddCardStrategyHint("Topan: Ormas Leader")
                .IsBetterActionThanInstallIf(h => h.Haz())
                .OnlyActivateIf(h => h.SatisfiesCondition((IMaintainsCreditCondition x) => true))
                .ChooseResolutionTimeAction(h => h.AvailableActions.FirstOrDefault(x =>
                    x.ActionType is TopanOrmasLeaderGainCreditActionType));

            // Run potential is -1 when the run has no index and 3 otherwise. Priority is passed by
            // using a card ability.
            AddCardStrategyHint("Charm Offensive")
                .ProvidesAdditionalRunPotential(r => r.Index == null ? -1 : 3, Timing.PlayEventOrOp)
                .OnlyPlayIf(h => h.Opportunity(targetingServerIndex: 1, targetFull: true,
                    firstServer: Faction.Criminal, secondServer: Faction.Criminal))
                .SelectTriggerOrPassPriority(h => PlayerActionType.UseCardAbility)
                .ChooseCard(h =>
                {
                    // Verbs are looked up by card id, so a card absent from the map falls back to
                    // the value type's default in the ordering below.
                    var verbs = h.ServerViewAssessed.GetHostedCardTrashVerbs()(h.Game.GetPlayer(Side.Corp));
                    // Sort keys are applied in order, and false sorts before true. Non-unique
                    // rarity comes first, then cards that are not Taskil, then cards not already
                    // in HQ, then by verb value and finally by name as a stable tie-break.
                    // FirstOrDefault gives null on an empty list.
                    return h.AvailableCards.OrderBy(x => x.FullPrintChecked().Rarity == Rarity.Unique).ThenBy(x => x.IsTaskil())
                        .ThenBy(x => h.ServerView.HQ.Contains(x)).ThenBy(x => verbs.GetValueOrDefault(x.Id))
                        .ThenBy(x => x.Name).FirstOrDefault();
                })
                .GivesReasonToTrashTargetCardIf(h => h.Chosen.IsTaskil());

            // The run-assistance ternary nests to the right. A positive priority with an index
            // above 0 scores 50; otherwise a satisfied trash verb scores 90; otherwise -1.
            // Example: priority 1, index 0 and a satisfied verb gives 90. ChooseSimple uses the
            // same trash-verb check to pick option 0 or -1.
            AddCardStrategyHint("Shred")
                .OnlyPlayIf(h => h.SatisfiesCondition((ITrashAccessedCard x) => true))
                .ProvidesRunAssistance(
                    r => r.Priority > 0 && r.Index > 0 ? 50 : r.SatisfiesTrashVerb() ? 90 : -1, Timing.PlayEventOrOp)
                .TrashEffectIsRunSuccessIf(h => h.SatisfiesTrashVerb())
                .ChooseSimple(h => h.SatisfiesTrashVerb() ? 0 : -1);

            // The "better instead" rule takes a trigger predicate and a filter. The filter keeps
            // only candidate actions whose type is not UseCardAbility, so this card's ability is
            // never weighed against itself.
            AddCardStrategyHint("Bling")
                .IsBetterActionThanInstallIf(h => h.Haz())
                .SelectTriggerOrPassPriority(h => PlayerActionType.UseCardAbility)
                .IsBetterActionInsteadIf(t => t.HazExceptAbilityFrom(For.InstallFromSelf),
                    d => d.ActionType != PlayerActionType.UseCardAbility);

            // Installation is refused when it would clog memory past the threshold of 3.
            // Activation requires some ITrashAccessedCard condition.
            AddCardStrategyHint("Gourmand")
                .CanUse(For.ActivateToTrashOnAccess)
                .OnlyInstallIfWillNotClogMemory(3)
                .OnlyActivateIf(h => h.SatisfiesCondition((ITrashAccessedCard x) => true));

            // The HauSiuDwindling predicate drives both limited strength and obsolescence, so both
            // flip together. Only one copy is installed, and not on the last click.
            AddCardStrategyHint("Hantu")
                .IsLimitedStrengthIf(h => h.HauSiuDwindling())
                .OnlyInstallOneCopy().AvoidInstallLastClick()
                .IsObsoleteInstalledIf(h => h.HauSiuDwindling());

            // Same install limits as the hint above: a single copy, avoiding the last click.
            AddCardStrategyHint("Rising Tide")
                .OnlyInstallOneCopy().AvoidInstallLastClick();

            // Kept only when the Cacophony page is printed in the collection. ChooseSimple answers
            // 0 whenever a Cacophony ability action is offered, else -1. The hint prefers the
            // ability over running when an ability is available and a one-play run cost is not
            // effectively affordable.
            AddCardStrategyHint("Cacophony")
                .IsWorthKeepingIf(h => h.PagePrintedInCollection(RunnerCardCorpus.CacophonyPageId))
                .ChooseSimple(h => h.AvailableActions.Any(x => x.ActionType is CacophonyAbilityActionType) ? 0 : -1)
                .IsBetterActionThanRunIf(h => h.HazAbility(x => x.AvailableActions.Any(y =>
                    y.ActionType is CacophonyAbilityActionType) && !x.CanEffectivelyAfford(
                    PlayActionCost.RunSomewhereCost(What.Play, 1))))
                .GivesReasonToTrashTargetCardIf(h => h.Chosen.IsPiko())
                .ChooseCards(h =>
                {
                    // Ordering happens only when the chosen action is a Cacophony ability; any
                    // other action falls through to the null return. The captured action "a"
                    // supplies the server index, host charges and faction used below.
                    if (h?.ChosenAction?.ActionType is CacophonyAbilityActionType a)
                    {
                        // Math.Clamp forces the requested index into 0..Count-1. Example: with 3
                        // first servers, index 5 becomes 2 and index -1 becomes 0.
                        var firstServer =
                            h.ServerView.FirstServers[
                                Math.Clamp(a.FirstServerIndex, 0, h.ServerView.FirstServers.Count - 1)];

                        // Maps adjacent recurring credits into buckets: 0 becomes "1", 1 becomes
                        // "2", 2 becomes "3", and anything else, including negatives, becomes "4".
                        // Single-digit strings compare in the same order as the numbers, so the
                        // comparison below ranks fewer credits lower.
                        string GetRecurringCredits(ICardAssessed x)
                        {
                            // The discard arm catches every value not listed, so 3 and 7 both map
                            // to "4".
                            return x.AdjacentRecurringCredits switch { 0 => "1", 1 => "2", 2 => "3", _ => "4" };
                        }

                        // Inside this local function "a" still means the Cacophony action, so
                        // HostCharges comes from it and not from the compared card. Trashing is
                        // chosen when the card has a trash cost that the charges cover. Example: a
                        // cost of 3 with 4 charges gives TrashViaVerb; 2 charges, or no trash cost
                        // at all, gives UseCardAbility.
                        PlayerActionType GetTrashOrExpose(ICardAssessed x) =>
                            x.GetTrash().TrashCost is { } cost && a.HostCharges >= cost
                                ? PlayerActionType.TrashViaVerb
                                : PlayerActionType.UseCardAbility;

                        // Uses the action's faction when OrElse yields one, otherwise the first
                        // unique faction of the chosen server, or the default when the server has
                        // none.
                        var firstServerStrategy =
                            a.FirstServerFaction.OrElse(_ => firstServer.UniqueFactions.FirstOrDefault());
                        // Switch arms are tried in order, so sentries win first. Otherwise a
                        // server with exactly one unique faction counts only if that faction is
                        // NBN, and all other servers give false.
                        var preferredTrashTypes = firstServer switch
                        {
                            { HasSentries: true } => true,
                            { UniqueFactions: { Count: 1 } } => firstServer.UniqueFactions.First() == Faction.NBN,
                            _ => false,
                        };
                        // Taken from the first card in CorpOrUnrezzedProgram, and 0 when the list
                        // is empty. It feeds the fallback sort key as 2 * score.
                        var bestRecurringScore =
                            h.ServerView.CorpOrUnrezzedProgram.FirstOrDefault()?.AdjacentRecurringCredits ?? 0;


                        // In this two-argument comparison lambda, "a" and "b" are the cards being
                        // compared, which hide the outer action name. Calls to GetTrashOrExpose
                        // still read host charges from the action. The comparison value is the
                        // recurring-credit comparison plus a bonus for "a".
                        return h.ServerView.CorpOrUnrezzedProgram.OrderBy((a, b) =>
                            {
                                // Holds only the sign of the credit-bucket comparison: negative
                                // when "a" has fewer adjacent recurring credits than "b", zero in
                                // the same bucket.
                                var yield = GetRecurringCredits(a).CompareTo(GetRecurringCredits(b));
                                // An ice card for which an end-game pay-rez purpose is available
                                // earns +40 with no option lookaheads, +20 with one and 0 with
                                // more. Other cards earn +30 for a server icon. A data icon earns
                                // a faction bonus (Criminal 20, Anarch 15, others 25) only when
                                // "a" would be trashed via verb and "b" is not data. Example:
                                // buckets "1" versus "3" give a negative yield, and a server icon
                                // adds 30, which makes the sum positive. The ThenBy key is tried
                                // in arm order: Criminal data assets or agendas get 0, Anarch
                                // non-data cards get 0, and data cards needing the ability get 5.
                                // Shaper assets or agendas on preferred servers use the MaxCredits
                                // of their trash payment, or 999 without a trash cost. Everything
                                // else gets 2 * bestRecurringScore, for example 4 when that score
                                // is 2.
                                return a.IconType switch
                                {
                                    { Value: { } ice }
                                        when h.AvailablePurpose(PayRezPurpose.CreateEndGamePayRezFor(ice)) is
                                            { } purpose => yield + purpose.OptionLookaheads().Length switch
                                        {
                                            0 => 40,
                                            1 => 20,
                                            _ => 0,
                                        },
                                    _ => yield + a.IconType switch
                                    {
                                        { Value: Type.Server _ } => 30,
                                        { Value: Type.Data _ } when GetTrashOrExpose(a) == PlayerActionType.TrashViaVerb
                                            && b.IconType.Value is not Type.Data =>
                                            firstServerStrategy switch
                                            {
                                                Faction.Criminal => 20,
                                                Faction.Anarch => 15,
                                                _ => 25,
                                            },
                                        _ => 0,
                                    },
                                };
                            }).ThenBy(x => firstServerStrategy switch
                            {
                                Faction.Criminal when x.CardType is CardType.Asset or CardType.Agenda &&
                                                      x.IconType.Value is Type.Data => 0,
                                Faction.Anarch when x.IconType.Value is not Type.Data => 0,
                                _ when x.IconType.Value is Type.Data &&
                                       GetTrashOrExpose(x) == PlayerActionType.UseCardAbility => 5,
                                Faction.Shaper when preferredTrashTypes &&
                                                    x.CardType is CardType.Asset or CardType.Agenda =>
                                    x.GetTrash().TrashCost is { } c
                                        ? CostAffordabilityInform.CalculatePaymentIntentionalValue(h.Game, c,
                                            h.Player, CostReductionAnticipation.Universal).MaxCredits
                                        : 999,
                                _ => 2 * bestRecurringScore,
                            }).Mane();
                    }

                    // Reached for any chosen action that is not a Cacophony ability, including
                    // when the context itself is null.
                    return null;
                });

            // Credit economy comes from the adjacent-server check, used once as a click ability.
            // Activation needs an ability that has yielded credits at any step since 0.
            AddCardStrategyHint("Rent Rioters").ProvidesCreditEconomy(c => c.AdjacentOtherServerSmartChecked(),
                Timing.ClickAbility, Uses.One).OnlyActivateIf(h => h.HazAbilityWithYieldCreditsSince(0, Step.AnyStep));

            // Choose2 takes from the credit-gain actions of this identity's type.
            AddCardStrategyHint("Barry \"Baz\" Wong: Tri-Maf Veteran")
                .ChooseResolutionTimeActions(h =>
                    h.AvailableActions.Choose2(x => x.ActionType is BarryBazWongTriMafVeteranGainCreditActionType));

            // Answers option 1 when the card was reinstalled for marketing, otherwise -1.
            AddCardStrategyHint("MuslihaT: Multifarious Marketeer")
                .ChooseSimple(h => h.ReinstalledForMarketing() ? 1 : -1);

            // Run potential uses the chosen card when it is an asset. Otherwise it falls back to 0
            // when an adjacent stealable asset or agenda has any true conductor flag, and to 3 if
            // not. The credit estimate binds as (stealable && all flags true) ? 4 : 0. An empty
            // conductor list therefore fails Any, giving run potential 3, but passes All, giving 4
            // credits when something is stealable.
            AddCardStrategyHint("Clean Getaway").ProvidesAdditionalRunPotential(
                    r => r.CardOfChoiceOrDefault(
                        c => c.IsAsset(), r.AdjacentStealableAssetAgenda(p => p.Programs.Conductor.Any(x => x)) ? 0 : 3
                    ), Timing.PlayEventOrOp)
                .OnlyPlayIf(h => h.Opportunity(BeforeHq, EveryTiming, TargetFull, Faction.Criminal,
                    AffinityFaction(Promised.Outcast)))
                .ProvidesCreditEconomy(c => c.AdjacentStealableAssetAgenda() &&
                                            c.Player.Programs.Conductor.All(x => x) ? 4 : 0,
                    Timing.PlayEventOrOp)
                .ChooseServer(h =>
                    h.CardOfChoice.IsAsset($"choosing where to steal from after playing {h.RequestedBy.CodeWithName}"));

            // RunningToRemoveTags is both the keep test and the play gate, so the card is held
            // only when it would also be played. The numeric answer is the full count of tags
            // removed when the play is for tags, else -1.
            AddCardStrategyHint("Lie Low")
                .IsWorthKeepingIf(RunningToRemoveTags)
                .ProvidesCardEconomy(4, Timing.PlayEventOrOp)
                .ProvidesTagRemoval(2, Timing.PlayEventOrOp)
                .OnlyPlayIf(RunningToRemoveTags)
                .ChooseSimple(ChooseToUseForTags)
                .ChooseNumeric(h => h.IsForTags(Timing.PlayEventOrOp) ? h.FullTagsRemovedFromRHS() : -1);

            // The backdoor chance is 1 only for Archives; a null server gives 0. Run assistance
            // needs no impossible reason and either no server or one with 1 to 4 kinds. Example: a
            // server with 5 kinds scores -1.
            AddCardStrategyHint("Maintenance Access")
                .ProvidesChanceBackdoorFromArchives(h => h.Server is { IsArchives: true } ? 1 : 0)
                .OnlyPlayIf(h => h.Opportunity(beforeHq: true, TargetFull, Timing.PlayBeforeRun, Faction.Shaper))
                .ProvidesRunAssistance(
                    r => r is { Server: null or { Kinds: { Count: > 0 and < 5 } }, ImpossibleReason: null }
                        ? r.PreemptivityBonusComplete() + r.AccessPotentialPositionBucket()
                        : -1, Timing.PlayEventOrOp);

            // The Mane result is matched as a pair. It passes for (1, 0) or for a first value of 2
            // or more with a nonzero second. Example: (2, 3) passes while (2, 0) and (1, 1) do
            // not.
            AddCardStrategyHint("Transfer of Wealth")
                .IsBetterActionThanRunIf(h => h.CreditsOverTag().Select(x => AdjacentCreditsAvailable(What.Run, 1))
                    .Mane() is (1, 0) or (>= 2, not 0))
                .OnlyPlayIf(h => h.Opportunity(BeforeHq, EveryTiming, TargetFull, Faction.Anarch,
                    AffinityFaction(Promised.Mystic)));

            // Adds one memory unit and 3 run potential when an adjacent stealable agenda exists.
            // Activation needs an install-trace ability offering an asset and at least two clicks
            // left. The ChooseSimple switch has only a discard arm, so it always answers 0. Every
            // available card is chosen.
            AddCardStrategyHint("Detente")
                .ProvidesMemoryUnits(1)
                .ProvidesAdditionalRunPotential(r => r.AdjacentStealableAgenda() ? 3 : 0, Timing.Installed)
                .OnlyInstallIf(g => g.HazSelfAbilitySince(0, Step.AnyStep))
                .SelectTriggerOrPassPriority(h => PlayerActionType.UseCardAbility)
                .OnlyActivateIf(h =>
                    h.HazAbility(a => a.AvailableCards.Any(c => c.IsAsset()), ability: AbilityInstallTraceFactory.Key)
                    && h.ClickActionsRemaining >= 2)
                .ChooseCards(p => p.AvailableCards)
                .ChooseSimple(h => h.PhaseOrSubroutine switch { _ => 0 })
                .ProvidesCardEconomy(2, Timing.ClickAbility);

            // Install needs an ability that yielded credits at any step since 0. Card choice is
            // delegated to MagnectricRapidSelfTarget.
            AddCardStrategyHint("Maglectric Rapid (748 Mod)")
                .OnlyInstallIf(h => h.HazAbilityWithYieldCreditsSince(0, Step.AnyStep))
                .SelectTriggerOrPassPriority(h => PlayerActionType.UseCardAbility)
                .ChooseCard(MagnectricRapidSelfTarget);

            // Installed at most once and not on the last click.
            AddCardStrategyHint("Sang Kancil").OnlyInstallOneCopy().AvoidInstallLastClick();

            // Keeping compares the first pay-to-rez action's credit cost with 6. When there is no
            // such action, the lifted comparison on null is false, so the card is not kept.
            // Triggers are selected only when there are zero decliners.
            AddCardStrategyHint("Fransofia Ward")
                .ProvidesRunAssistance(r => r.IsEffectiveMinorRetriggerSource(), Timing.Installed)
                .IsWorthKeepingIf(h => h.AvailableActions.FirstOrDefault(a => a.ActionType is PayToRezAbilityActionType)
                    ?.ActionCost(new CostCalculationParameters(h.Game, h.Player))?.CreditCost <= 6)
                .AvoidInstallLastClick()
                .OnlySelectTriggerIf(h => h.Decliners == 0);

            // Each program yields a record of expected purchase cost, reveal depth and total
            // memory used. Records are ordered by depth ascending, then by memory descending, and
            // the first with cost at most credits minus 2 wins. Example: with 7 credits the cost
            // must be 5 or less; with no match the estimate is 0. Kept only when a pay-to-rez
            // action exists and at least 6 hidden cards remain in the deck.
            AddCardStrategyHint("Open Market")
                .ProvidesCreditEconomy(c => c.AdjacentInstallableProgram(h => h.Where(x => x.IsProgram()).Select(ps =>
                        new
                        {
                            host = (Host: Server.RnD, card: RnD.Deck.TopCardChecked),
                            cost = CostCalculation.GetExpectedPurchaseCost(c.Game, ps.card, Client, runnerTrashFromRnD: 1),
                            depth = c.Game.RevealedHiddenCardsCount(Client),
                            total = h.Where(x => x.IsProgram()).Sum(p => p.MemoryUnitsUsed),
                        }).OrderBy(x => x.depth).ThenByDescending(x => x.total).FirstOrDefault(x =>
                        x.cost <= c.Player.Credits - 2))?.cost ?? 0, Timing.StartOfTurn)
                .IsWorthKeepingIf(h => h.AvailableActions.Any(a => a.ActionType is PayToRezAbilityActionType)
                                       && h.HiddenCardsInDeck(Client) >= 6);

            // Passes priority by using the card ability.
            AddCardStrategyHint("Dewi Subrotoputri: Pedagogical Dhalang")
                .SelectTriggerOrPassPriority(h => PlayerActionType.UseCardAbility);

            // Max overdraw rises by 1 when OverdrawStudiedVisitsFaster holds for the player. The
            // resolution picks the forced-forfeit choice whose target is controlled by the Corp.
            AddCardStrategyHint("Magdalene Keino-Chemutai: Cryptarchitect")
                .MakesBasicDrawBetterThanInstallIf(h => h.Haz())
                .ModifiesMaxOverdraw(h => h.OverdrawStudiedVisitsFaster()(h.Player) ? 1 : 0)
                .ChooseResolutionTimeAction(h => h.AvailableActions.FirstOrDefault(x =>
                    x.ActionType is ForcedForfeitAbilityChoiceActionType &&
                    x.ForfeitTargeting?.Controller is Side.Corp))
                .GivesReasonToDiscardTargetCardEOTIf(h => h.Target.IsAddaOf(CardPageId.TailsMugWithPiano));

            // A null index or an index of 2 or less gives 0. Otherwise a remaining last
            // participating ice at offset 0 gives 0, either neighbour check gives 4, and none
            // gives 7. Example: index 3 with no matching ice scores 7. The required extra credits
            // at breach are fixed at 0, and the resolution takes the first offered action or null.
            AddCardStrategyHint("Illumination")
                .ProvidesAdditionalRunPotential(r => r.Index is null or <= 2 ? 0 : (r.AdjacentRemainingLastParticipatingIce(0, r.Index!.Value)
                    ? 0
                    : r.AdjacentRemainingLastParticipatingIce(-1, r.Index!.Value + 1) || r.AdjacentUnapproachedIce(1, r.Index!.Value + 1)
                    ? 4
                    : 7), Timing.PlayEventOrOp)
                .OnlyPlayIf(h => h.Breach(targetingServerIndex: 1, targetFull: true, CapturesFrom.AnyServer, MayLose.Nothing))
                .ModifiesRequiredExtraCreditsAtBreach(r => 0)
                .ChooseResolutionTimeAction(h => h.AvailableActions.FirstOrDefault());

            // Card economy equals the number of Corps faced by the player. Kept when the printed
            // page is in the collection.
            AddCardStrategyHint("Ritual")
                .IsWorthKeepingIf(h => h.PagePrintedInCollection(CardPageId.RitualPlusPlus))
                .ProvidesCardEconomy(h => h.CorpsFaced(h.Player), Timing.PlayEventOrOp)
                .OnlyPlayIf(h => h.Opportunity(BeforeHq, TargetFull, EveryTiming, Faction.Shaper,
                    AffinityFaction(Promised.Outcast)));

            // Run assistance equals CardsPerAdvance. Installation needs an agenda eligible to
            // advance without a free advance action. The chosen target is the non-R&D server with
            // the least ice.
            AddCardStrategyHint("GAMEDRAGON™ Pro")
                .ProvidesRunAssistance(r => r.CardsPerAdvance, Timing.Installed)
                .IsWorthKeepingIf(h => h.CostlyCardProtected())
                .OnlyInstallIf(h => h.HaveAgendaEligibleToAdvance(needsFreeAdvanceAction: false))
                .ChooseCard(h => h.Player.Runner.ServerNotRDWithLeastIce);

            // Basic-action cards in the grip are offered on demand, one at a time. Breaker
            // compatibility needs at most one subroutine and an unmodified maximum hand size. The
            // run budget sums each amount from Exactly(count), counting 2 apiece when the breach
            // has a click, then adds 2. Example: three amounts with a click give 3 * 2 + 2 = 8.
            // Free memory rises by 2 while LayerOfConviction is being called, and the resolution
            // always returns a single new TrashFlow action.
            AddCardStrategyHint("Madani")
                .ProvidesCardsOnDemand(r => r.Player.Grip.Where(x => x.IsBasicAction).ToList(), 1)
                .IsBetterActionThanInstallIf(h => h.Haz())
                .OnlyActivateIf(h => h.Client.SpentFacedUniqueCost)
                .ChooseCards(h => h.CardsAvailableForState)
                .IsCompatibleBreakerIf(h => h.IcebreakerSubroutineCount.Value <= 1 && h.GameOptions.EffectiveMaximumHandSize == h.GameOptions.MaximumHandSize)
                .ModifiesRunBudget(c => SoloRunAmounts.Exactly(c.ConsecutiveRunPlayCount).Sum(x => c.Breach.HasClick ? 2 : x) + 2)
                .ModifiesEffectiveFreeMemory(h => h.IsCalling(LayerOfConviction) ? 2 : 0)
                .ChooseResolutionTimeActions(_ => new List<AvailableActionModel> { new(PlayerActionType.TrashFlow) });

            // Required breach credits drop by the program or host counter and change by the
            // counterfeit term for the Corp bank. Run potential counts bank-token cards whose
            // evade requirement exceeds 1. A second copy is allowed only when adjacent recurring
            // credits differ from 3.
            AddCardStrategyHint("Azimat")
                .ModifiesRequiredExtraCreditsAtBreach(r => -r.ProgramOrHostCounter + r.AdjacentBadtimesCounterfeit((Side.Corp, CreditsZone.Bank)))
                .ProvidesAdditionalRunPotential(r => r.AdjacentWithToken(CreditsZone.Bank).Sum(x => r.Evade!.IntRequirement(x)!.Value > 1 ? 1 : 0),
                    Timing.Installed)
                .OnlyInstallOneCopyExceptIf(h => h.AdjacentRecurringCredits != 3);

            // Compatibility counts icebreakers among bank-token cards plus one against the
            // source's required breach credits, or against 1 without a source. Example: 2
            // icebreakers make 3, which meets a requirement of 3. Installation needs a broken
            // program whose requirement is at least the source's requirement minus 1, and an
            // installed copy is always treated as obsolete.
            AddCardStrategyHint("Chromatophores")
                .IsCompatibleBreakerIf(h => h.AdjacentWithToken(CreditsZone.Bank).Sum(x => x.CardType == CardType.ProgramIcebreaker ? 1 : 0) + 1 >= (h.Source is { } i ? i.Player.RequiredExtraCreditsAtBreach(i) : 1))
                .OnlyInstallIf(h => h.ProgramsBroken().Any(target => h.Source is {} self && self.Player.RequiredExtraCreditsAtBreach(self) <= target.Player.RequiredExtraCreditsAtBreach(target) + 1))
                .IsObsoleteInstalledIf(h => true);

            // Kept only when accessed triggers are active and the current decision is a triggers
            // prompt. Each positive extra counter yields one additional access. The card becomes
            // obsolete once its hosted counter reaches 0.
            AddCardStrategyHint("Devadatta Drone")
                .IsWorthKeepingIf(h => h.HauSiuAccessedTriggersActive() && IsTriggersPrompt(h.CurrentDecision))
                .AvoidInstallLastClick()
                .ProvidesAdditionalRunAccess(h => h.EffectiveExtraCounter() > 0 ? 1 : 0, Timing.Installed)
                .SelectTriggerOrPassPriority(h => PlayerActionType.UseCardAbility)
                .IsObsoleteInstalledIf(h => h.HostedCounter == 0);

            // Installed at most once and not on the last click.
            AddCardStrategyHint("Principia").OnlyInstallOneCopy().AvoidInstallLastClick();

            // Picks the first customized-card choice; the null-conditional gives null when no
            // choices are offered.
            AddCardStrategyHint("\"Knickknack\" O'Brian")
                .IsWorthKeepingIf(h => h.HauSiuAccessedTriggersActive())
                .SelectTriggerOrPassPriority(h => PlayerActionType.UseCardAbility)
                .ChooseCard(h => h.AvailableManageCustomizedCardChoices?.FirstOrDefault());

            // A flat 6-credit economy while installed.
            AddCardStrategyHint("Side Hustle").ProvidesCreditEconomy(6, Timing.Installed);

            // Chooses the R&D card expected to come first, ranked by program memory units, or null
            // when none is expected.
            AddCardStrategyHint("LEO Construction: Labor Solutions")
                .OnlyActivateIf(r => r.HauSiuAccessedTriggersActive()).ChooseCard(r =>
                    r.Player.Runner.Server(Server.RnD).Cards.ExpectedFirstByDefaultWithReveal(c =>
                        c.ProgramMemoryUnits())?.Card);

            // First requires at least one matching action and throws InvalidOperationException
            // otherwise.
            AddCardStrategyHint("Poétrï Luxury Brands: All the Rage")
                .ChooseResolutionTimeAction(h => h.AvailableActions.First(a => a.ActionType is PoetriLuxuryBrandsActionType));

            // Answers 1 while accessed triggers are active, otherwise 0.
            AddCardStrategyHint("Aggressive Trendsetting")
                .ChooseSimple(h => h.HauSiuAccessedTriggersActive() ? 1 : 0);

            // Scoring needs active triggers, a dangerous project on top of the Runner's deck, and
            // enough credits to cover its expected purchase cost.
            AddCardStrategyHint("Project Ingatan")
                .CanUse(For.OverAdvance)
                .OnlyScoreIf(r => r.HauSiuAccessedTriggersActive() && r.BasicOverAdvance().DangerousProjectTopOfDeck(r.Player.Runner) is { } d && r.Client.Credits >= CostCalculation.GetExpectedPurchaseCost(r.Game, d, r.Player))
                .ChooseResolutionTimeAction(r => r.AvailableActions.First(x =>
                    x.ActionType is ProjectIngatanScoreSelfTargetActionType));

            // Installation needs at least one adjacent card of the four resource types. Through &&
            // binding tighter than ||, rez passes for an install that is free ignoring limits, or
            // a free install with free installs left. It also passes when credits after rez exceed
            // four per click and credits are at least pre-rez plus 2. Example: 3 clicks need more
            // than 12 credits after rez.
            AddCardStrategyHint("Humanoid Resources")
                .OnlyInstallIf(p => p.AdjacentHazCardsCounting(r => r.Type is CardType.ResourceHardware or CardType.ResourceProgram or CardType.ResourceConnection or CardType.ResourceVirtual) > 0)
                .IsBetterActionThanInstallIf(h => h.EffectiveResultingHazClickCount() == 4)
                .IsBetterActionThanPlayIf(h => h.EffectiveResultingHazClickCount() == 4)
                .OnlyRezIf(p => p.Card.Install.IsFreeIgnoringResourceLimits == true || p.Card.Install.IsFreeInstall && p.Player.ResourceInstallsFreeRemaining > 0 ||
                                p.Client.CreditsAfterRez > p.HazClickCount * 4 && p.Player.Credits >= p.Client.CreditsPreRez + 2);

            // Rez needs a program calling its checkpoint at 6. The economy is 2 credits per turn
            // start, drawn from 6 hosted credits.
            AddCardStrategyHint("Otto Campaign")
                .OnlyRezIf(p => p.AdjacentProgramCardsCounting(x => x.IsCheckpointBospecificCallingAt(6)) > 0)
                .ProvidesCreditEconomy(2, Timing.StartOfTurn, Uses.HostedCredits, 6);

            // Targets are cards viewed in the client's rad, with playable cards ranked first, and
            // the most affordable is picked under universal cost reduction. Rez needs at least one
            // viewed card other than the one accessed this run. Priority passes by jacking out.
            AddCardStrategyHint("Bumi 1.0")
                .IsCompatibleBreakerIf(p => p.HauSiuAccessedTriggersActive())
                .ChooseCard(r => r.Targets!.Where(x => x.ViewedInRad(Client.Id))
                    .ByDescending(x => x.IsPlayable())
                    .WithMaximumAffordable(Client.EarliestCostAdvice, Client.Player, CostReductionAnticipation.Universal, AssumeAttemptIfWeCanExceptIf.WouldTriggerCounterfeitDevasFalseRefund))
                .OnlyRezIf(r => r.ViewedInCurrentRadServers.Count(x => !(x.AccessedThisRun is { } a && a.CardId == x.CardId)) >= 1)
                .SelectTriggerOrPassPriority(r => PlayerActionType.JackOut);

            // During an IceDuringRunSolution phase the trash action is preferred. If that is
            // missing, or in any other phase, ?? falls back to the score action.
            AddCardStrategyHint("Scatter Field")
                .OnlyInstallIf(p => p.AdjacentHazCardsCounting(r => r.Type is CardType.ResourceHardware or CardType.ResourceProgram or CardType.ResourceConnection or CardType.ResourceVirtual) > 0)
                .CanGainStrength()
                .ChooseResolutionTimeAction(p => (p.PhaseOrSubroutine is IceDuringRunSolution
                    ? p.NewAvailableActions.FirstOrDefault(x => x.ActionType is ScatterFieldTrashActionType)
                    : null) ?? p.NewAvailableActions.FirstOrDefault(x => x.ActionType is ScatterFieldScoreActionType));

            // Fast advance now is allowed only under CorpHasCustomizedHandSize; fast advance later
            // is unconditional.
            AddCardStrategyHint("Nanomanagement")
                .CanUseIf(For.FastAdvanceNow, CorpHasCustomizedHandSize)
                .CanUse(For.FastAdvanceLater);

            // Matches the trash action whose grip target equals the chosen play target's hand id;
            // when both are null they compare equal.
            AddCardStrategyHint("Top-Down Solutions")
                .IsBetterActionThanInstallIf(h => h.Haz())
                .ChooseResolutionTimeAction(h => h.AvailableActions.FirstOrDefault(x =>
                    x.ActionType is TopDownSolutionsTrashActionType &&
                    x.TrashTargeting?.InGrip == h.ChosenPlayTarget?.InHand));

            // Preferred over installing at 2 clicks or fewer. It excludes the same
            // TopDownSolutions trash actions and rezzes only with an agenda eligible to advance.
            AddCardStrategyHint("Mercia B4LL4RD")
                .IsBetterActionThanInstallIf(p => p.HazClickCount <= 2)
                .OnlyInstallOneCopy().ExcludesActions(r => r.AvailableActions.Where(x =>
                    x.ActionType is TopDownSolutionsTrashActionType &&
                    x.TrashTargeting?.InGrip == r.ChosenPlayTarget?.InHand).ToList())
                .OnlyRezIf(r => r.HaveAgendaEligibleToAdvance(needsRunBudget: null, needsFreeAdvanceAction: false))
                .ChooseResolutionTimeAction(h => h.AvailableActions.First(a => a.ActionType is MerciaB4LL4RDTrashActionType));

            // Answers 1 for a yes/no decision and 0 for anything else.
            AddCardStrategyHint("AU Co.: The Gold Standard in Clones")
                .ChooseSimple(r => r.CurrentDecision is YesNoDecision ? 1 : 0)
                .ChooseCard(h =>
                    h.AvailableCards.FirstOrDefault(c =>
                        c.TrashCost > 0 && c.TrashCost <= (c.TrashCost - 2) / 2));

            // Answers 0 when the source is rezzed, else 1. True keys sort first. Cards outside the
            // program and event limits come first, as does everything when memory is exhausted or
            // no more than units minus 1, which OrElse defaults to 2. The cheapest affordable card
            // for the Runner is then taken.
            AddCardStrategyHint("PT Untaian: Life's Building Blocks")
                .ChooseSimple(r => r.Source is { IsRezzed: true } ? 0 : 1)
                .ChooseCard(h => h.AvailableCards.OrderByDescending(c =>
                        c.GetEntry()?.LimitCategory is not (CardLimitType.Programs or CardLimitType.Event) ||
                        h.ClientPlayer.MemorySpaceRemaining <= 0 ||
                        h.ClientPlayer.MemorySpaceRemaining <= (c.MemoryUnitsUsed() - 1)
                            .OrElse(2))
                    .WithMinimumAffordable(player: h.GetPlayer(Side.Runner)));

            // Free verbs must exceed the hosted-card count when hosted cards get trashed, or 0
            // otherwise. Example: 3 hosted cards need 4 verbs. A hosted decoder is also required
            // unless nothing hosted is trashed, and HQ must hold at least one selectable
            // counterparty.
            AddCardStrategyHint("Proprionegation")
                .OnlyActivateIf(p =>
                    p.FreeSelectableVerbsRemaining > (p.DoesNotTrashHosted ? 0 : p.HostedCards.Count) && (
                        p.DoesNotTrashHosted || p.HostedCards.Any(p.Player.Programs.Decoder.Contains)) &&
                    CorpSelectableCounterpartiesAtHq(p.Player) > 0);

            // Scoring needs this card to be the best scoring agenda and a spent faced unique cost.
            // The pick is the first installed ice or hosted card titled "Bashful" that passes
            // Uninstallable.
            AddCardStrategyHint("Sericulture Expansion")
                .CanUse(For.OverAdvance)
                .OnlyScoreIf(r => r.Player.GetBestScoringAgenda()?.Card.Id == r.Card.Id && r.Client.SpentFacedUniqueCost)
                .SelectTriggerOrPassPriority(r => PlayerActionType.UseCardAbility)
                .ChooseCard(r => r.Player.Installed.Ice.Concat(r.Player.HostedCards(c => c.CardTitle == "Bashful")).FirstOrDefault(r.Uninstallable()));

            // Obsolete unless it hosts exactly 1 credit.
            AddCardStrategyHint("Byte!")
                .IsObsoleteInstalledIf(p => p.HostedCredits != 1)
                .SelectTriggerOrPassPriority(r => PlayerActionType.UseCardAbility);

            // The numeric answer is the squared damage requirement while ItChangedValues is
            // called, else -1.
            AddCardStrategyHint("Phật Gioan Baotixita")
                .OnlyRezIf(p => p.AddBackPreise)
                .SelectTriggerOrPassPriority(r => PlayerActionType.RezIceAbility)
                .ChooseNumeric(r => r.IsCalling(ItChangedValues) ? r.PhaseOrSubroutine.DamageSquaredRequired() : -1);

            // Answers 1 when the source is rezzed. Picks the card with the smallest FrozenUntil,
            // falling back to ice strength potential or 0.
            AddCardStrategyHint("Empiricist")
                .ChooseSimple(r => r.Source is { IsRezzed: true } ? 1 : 0)
                .ChooseCards(c => c.AvailableCards.MinBy(c => c.FrozenUntil ?? c.IceStrengthPotential.OrElse(0))
                    .OnlyYield());

            // Resolves the source's own subroutine, defaulting to index 0.
            AddCardStrategyHint("Mycoweb")
                .ChooseResolutionTimeAction(h => h.AvailableActions.First(x =>
                    x.ActionType is MycowebChooseSubroutineCloneActionType))
                .ChooseSubroutineToResolve(h =>
                    (h.Source!, h.SubroutineIndex.Value.OrElse(0)));

            // Preferred over installing at 4 clicks or fewer.
            AddCardStrategyHint("Peer Review")
                .IsBetterActionThanInstallIf(p => p.HazClickCount <= 4);

            // Base defence is 8. The card pick binds as (an asset with a known trash cost the
            // player can pay) || any card with ice strength potential. Example: an asset with
            // trash cost 4 qualifies at 4 or more credits. ChooseSimple answers 1 only when the
            // hosted counter is 0.
            AddCardStrategyHint("Mitra Aman")
                .ProvidesDefence(r => r.ServerProtection(baseDefence: 8))
                .OnlyInstallIf(h => h.BabyCodingContract == true && h.AdjacentStealableAssetEncounteredIceCount >= 2 && h.AdjacentWithToken(CreditsZone.Brain).Any(x => x.IsEventCard()))
                .OnlyRezIf(h => true)
                .ChooseSimple(r => r.Source!.HostedCounter == 0 ? 1 : 0)
                .ChooseCard(c => c.AvailableCards.FirstOrDefault(x => x is { IsAsset: true, Trash: { TrashCost: { } cost } } && c.Player.Credits >= cost || x.IceStrengthPotential.HasValue));

            // Takes the first credit-gain action and activates only with full income for 1.
            AddCardStrategyHint("Synapse Global: Faster than Thought")
                .ChooseResolutionTimeAction(h => h.AvailableActions.FirstOrDefault(x =>
                    x.ActionType is SynapseGlobalFasterThanThoughtGainCreditActionType))
                .IsBetterActionThanInstallIf(h => h.Haz())
                .OnlyActivateIf(r => r.HaveFullIncomeSay(1));

            // Scoring needs an overadvance hand whose Rest is 3 or less and no more than Max. It
            // returns a one-card list with the expected-first standard agenda in R&D, or null.
            AddCardStrategyHint("Embedded Reporting")
                .CanUse(For.OverAdvance)
                .OnlyScoreIf(h => h.OverAdvanceFactionsHand() is { } s && s.Rest <= 3 && s.Max >= s.Rest)
                .SelectTriggerOrPassPriority(h => PlayerActionType.UseCardAbility)
                .ChooseCards(r =>
                    r.Player.Runner.Server(Server.RnD).Cards.ExpectedFirstByDefaultWithReveal(c =>
                        c.IsStandardCorpAgenda())?.Card is { } card
                        ? new List<CardInstance> { card }
                        : null);

            // Card economy is 3. The picks keep at most one card with a default click cost that
            // credits plus one can cover after subtracting 1. Example: a cost of 4 needs the
            // credits-plus-one value to be at least 3.
            AddCardStrategyHint("Next Big Thing")
                .OnlyActivateIf(h => h.AdvantageForPlay(h.ClickAbilityIncome()))
                .IsBetterActionThanDrawIf(h => h.AdvantageForPlay(1))
                .IsBetterActionThanCreditIf(h => h.AdvantageForPlay(2))
                .ProvidesCardEconomy(h => 3, Timing.ClickAbility)
                .ChooseCards(h => h.AvailableCards.Where(x =>
                    x.GetEntry()?.DefaultClickCost(false) is { } cost &&
                    h.UseCreditsPlusOne(Uses.ObjectType.FromCardType(x.CardType)) >= cost - 1).Take(1).ToList()
                );

            // Advancement is capped at 3, rez is always allowed, and priority passes through the
            // rez-ice ability.
            AddCardStrategyHint("Idiosyncresis")
                .LimitAdvancementTo(3)
                .OnlyRezIf(h => true)
                .SelectTriggerOrPassPriority(r => PlayerActionType.RezIceAbility);

            // Rez needs active triggers, hosted credits, and a spent faced unique cost. Gives 1
            // credit per turn start with unlimited uses.
            AddCardStrategyHint("Public Access Plaza")
                .OnlyRezIf(p => p.HauSiuAccessedTriggersActive() && p.Client.HosteessCredits > 0 && p.Client.SpentFacedUniqueCost)
                .ProvidesCreditEconomy(1, Timing.StartOfTurn, Uses.Infinite);

            // Treated as compatible with every breaker.
            AddCardStrategyHint("N-Pot").IsCompatibleBreakerIf(_ => true);

            // ChooseSimple answers 0 for tag punishment, else -1. The numeric answer is 6 on the
            // corner-groups prompt.
            AddCardStrategyHint("Bigger Picture")
                .CanUse(For.TagPunishment)
                .CanUse(For.TagOperation)
                .OnlyPlayIf(h => h.BiggerPictureTagDifferenceTrigger())
                .ChooseSimple(h => h.IsForTagPunishment() ? 0 : -1)
                .ChooseNumeric(r => r.PromptId == ListCornerGroupsPromptChoice ? 6 : -1);

            // Played only on the first tag-punishment prompt, where it takes the first punishment
            // choice; First throws when none is offered.
            AddCardStrategyHint("IP Enforcement")
                .CanUse(For.TagPunishment)
                .OnlyPlayIf(r => r.PromptId == PromptTagPunishmentChoice1)
                .ChooseResolutionTimeAction(r => r.AvailableActions.First(a => a.ActionType is TagPunishmentChoiceActionType));

            // The two-card list holds the card OnlyIf finds at advancement 1 plus the
            // highest-valued remaining card at advancement 2. It is used only for an Asset type
            // with clicks left and BlackHad or HazHad. Otherwise the pick is the highest-valued
            // card at advancement 1 or more.
            AddCardStrategyHint("Touch-ups")
                .CanUseIf(For.DamageOperation, r => r.JustReachedAgendaPointThreshold)
                .IsBetterActionThanAdvanceIf(h => true)
                .OnlyPlayIf(r => r.Card.Faction == Faction.Jinteki)
                .ChooseCardType(r => r.Haz().OrElse(r => r.Haz() || r.BlackHad() || r.Player.Runner.HandCount <= 1))
                .ChooseCards(r => r is { ChosenCardType: CardType.Asset }
                        && r.AvailableCards.OnlyIf(x => x.AdvancementCounter == 1) is not null
                        && r.ClickActionsRemaining > 0 && (r.BlackHad() || r.HazHad())
                    ? new List<CardInstance>
                    {
                        r.AvailableCards.OnlyIf(x => x.AdvancementCounter == 1),
                        r.AvailableCards.Except<ICardIndividuallyAssessed>(new ICardIndividuallyAssessed[] { r.AvailableCards.OnlyIf(x => x.AdvancementCounter == 1) })
                             .HighestValued(DontBanishHighestCase(3)).OnlyIf(x => x.AdvancementCounter == 2)
                    }
                    : r.AvailableCards.OnlyIf(x => x.AdvancementCounter >= 1)
                        .HighestValued(DontBanishHighestCase(3)));

            // Requires one extra card at breach when previous strength is 4 or less, depth is at
            // least 5, and credits are good.
            AddCardStrategyHint("BANGUN: When Disaster Strikes")
                .ModifiesRequiredExtraCardsAtBreach(r => r.PreviousStrength <= 4 && r.DepthIsAtLeast(5) && r.GoodNeuralCredits() ? 1 : 0);

            // Passes priority by using the card ability.
            AddCardStrategyHint("The Zwicky Group: Invisible Hands")
                .SelectTriggerOrPassPriority(h => PlayerActionType.UseCardAbility);

            // Gives a reason to forfeit the chosen card when it is data.
            AddCardStrategyHint("Greenmail")
                .GivesReasonToForfeitTargetCardIf(r => r.Chosen.IsData());

            // While IdentifyWithCurrentDeckCards is called, it takes CurrentDeckCount R&D cards
            // with the most expected reveals; otherwise null. The resolution takes the
            // unique-ability choice only under DrinkThroughTrapsAvailable.
            AddCardStrategyHint("Off the Books")
                .CanUse(For.OverAdvance)
                .OnlyScoreIf(r => r.HauSiuAccessedTriggersActive())
                .SelectTriggerOrPassPriority(r => PlayerActionType.UseCardAbility)
                .ChooseCards(r => r.IsCalling(IdentifyWithCurrentDeckCards)
                    ? r.Player.Runner.Server(Server.RnD).Cards
                        .OrderByDescending(x => x.ExpectedTotalReveals()).Take(CurrentDeckCount).ToList()
                    : null)
                .ChooseResolutionTimeAction(r => r.IsCalling(DrinkThroughTrapsAvailable)
                    ? r.AvailableActions.First(a => a.ActionType is OffTheBooksChooseUniqueAbilityActionType)
                    : null);

            // Rez needs a breaker with printed base strength 1 or 4. The economy is 4 credits per
            // turn start from 8 hosted credits.
            AddCardStrategyHint("Anthill Excavation Contract")
                .OnlyRezIf(p => p.AdjacentProgramCardsCounting(x => x.GetIcebreaker()?.PrintedBaseStrength() is 1 or 4) > 0)
                .ProvidesCreditEconomy(4, Timing.StartOfTurn, Uses.HostedCredits, 8);

            // Rez needs a Runner maximum access count of 3 or less. The pick wraps the first
            // uncertain expected R&D candidate in a one-card list, or gives null.
            AddCardStrategyHint("Plutus")
                .OnlyRezIf(r => r.Player.Runner.MaximumAccessCount <= 3)
                .ChooseSimple(r => r.LimitedPurpose is ChooseWhichCardsPowerPurpose ? 1 : -1)
                .SelectTriggerOrPassPriority(r => PlayerActionType.UseCardAbility)
                .ChooseCards(r => r.Player.Runner.Server(Server.RnD).Let(x =>
                    x.Cards.With(x).Exactly(new ExpectedCandidatesDeckInfo(RestrictToUncertain: true)).First()?.Card) is { } card
                    ? new List<CardInstance> { card }
                    : null);

            // Always answers -1 and picks the first available card.
            AddCardStrategyHint("Biawak")
                .ChooseSimple(r => -1)
                .ChooseCard(r => r.AvailableCards.FirstOrDefault());

            // Caps advancement at 1 when assessing the common card at 4 agenda points with a
            // nearly empty grip, otherwise at 99. Cards are chosen only for the two listed page
            // ids.
            AddCardStrategyHint("Syailendra")
                .LimitAdvancementTo(r => r.Assessing == CommonAssessedCardChecked && r.CurrentAgendaPoints == 4 && r.Player.Grip.HasNoMore(1) ? 1 : 99)
                .ChooseSimple(r => r.Game.IsKnownInstallable(HiddenGrip.Find(CommonAssessedCardChecked))(r.Player) == NotSomewhere? 1 : -1)
                .SelectTriggerOrPassPriority(r => PlayerActionType.UseCardAbility)
                .ChooseCard(r => r.CardId is CardPageId.ClearancePredate or CardPageId.WrithingFreq ? r.AvailableCards.FirstOrDefault() : null);

            // Preferred over drawing, installing and taking credits. It is preferred over
            // advancing only when the per-turn advancement limit is 1. Candidates are cards at
            // advancement 1, then deck ice paired by Zip with deck cards the client has viewed,
            // and Zip stops at the shorter sequence. The first inaccessible candidate with printed
            // base strength 9 or more is chosen.
            AddCardStrategyHint("Key Performance Indicators")
                .CanUse(For.FastAdvanceNow).OnlyPlayIf(IsStickyKpiNeeded)
                .IsBetterActionThanDrawIf(_ => true)
                .IsBetterActionThanInstallIf(_ => true)
                .IsBetterActionThanAdvanceIf(r => r.Client.PerTurnAgendaAdvancementsLimit == 1)
                .IsBetterActionThanCreditIf(_ => true)
                .ChooseSimple(r => r.BasicWordDup() is not null || r.Source?.FrozenUntil.HasValue == true ? 0 : -1)
                .ChooseCard(r => r.AvailableCards.Where(x => x.AdvancementCounter == 1).Concat(
                        r.Player.DeckSorted.Ice.Zip(r.GetPlayer(Server.Deck).Cards)
                            .Where(c => c.Second.ViewedIn(c, r.Client.Id))
                            .Select(c => c.First))
                    .FirstOrDefault(x => x.IsInaccessible() && x.PrintedBaseStrength() >= 9))
                .ChooseResolutionTimeAction(r => r.AvailableActions.First(x =>
                    x.ActionType is RolloverKpiActionType))
                .ProvidesFloodRescue(1);

            // Played only when no adjacent ice is quarantined, and used as a damage operation at 5
            // or more agenda points. The prompt map gives 0 and 2, and -1 for any other prompt.
            AddCardStrategyHint("Measured Response")
                .OnlyPlayIf(r => r.AdjacentQuarantinedIceCardsCounting == 0)
                .CanUseIf(For.DamageOperation, r => r.CurrentAgendaPoints >= 5)
                .ChooseSimple(r => r.PromptId switch
                {
                    DealKnownVirusCountersPatchRDPromptChoice => 0,
                    CreditAmongstCorpsPromptChoice => 2,
                    _ => -1,
                });

            // Rez needs an adjacent program that passes the sentry trash-bypass check.
            AddCardStrategyHint("Flyswatter")
                .OnlyRezIf(p => p.AdjacentProgramCardsCounting(x => x.IsSentryTrashbypassCryptanalyst(p)) > 0);

            // Counts 5 credits both as a click ability and as a played operation.
            AddCardStrategyHint("Petty Cash")
                .ProvidesCreditEconomy(5, Timing.ClickAbility)
                .ProvidesCreditEconomy(5, Timing.PlayEventOrOp);

            // Base defence is 9, and rezzing is always preferred. Required breach credits fall by
            // the number of donors plus whirlpools holding 4 or more counters. Example: 1 donor
            // and 2 such whirlpools give -3.
            AddCardStrategyHint("Mahkota Langit Grid")
                .ProvidesDefence(r => r.ServerProtection(baseDefence: 9))
                .OnlyRezIf(p => p.AdjacentProgramCardsCounting(x => x.GetIcebreaker()?.SentryTrashbypassCryptanalyst(x, p) is { } yikes && p.RequiredExtraCreditsAtBreach(p.Installed.InstallVisibleStealables.FirstChecked()).WouldBe(yikes)) > 0)
                .IsBetterActionThanRezIf(r => true)
                .ModifiesRequiredExtraCreditsAtBreach(r => -(r.AdjacentProgramCardsCounting(x => x.IsDonor()) + r.AdjacentProgramCardsCounting(x => x.IsWhirlpool() && r.Player.Counters(x) >= 4)));
        }
    }
}
