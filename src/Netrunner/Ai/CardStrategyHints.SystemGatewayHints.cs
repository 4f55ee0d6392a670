/*
 * Sets up per-card strategy hints for the AI, as one part of the partial CardStrategyHints class.
 * AddSystemGatewayHints calls AddCardStrategyHint once per card title and chains calls on the
 * returned object. Those calls set economy estimates, gates for play, install, rez and activation,
 * keep-in-hand tests, and selectors for cards or options. Most lambdas take a context named _, and
 * nested LINQ lambdas reuse that name, so inside Where, Any or OrderBy _ means the element.
 * Several blocks pass the same predicate to two gates so that keep, install and play decisions
 * agree. The method only passes these lambdas on and evaluates none of them itself.
 */
namespace Netrunner.Ai
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Netrunner.Engine;
  using Netrunner.Protocol;

  public partial class CardStrategyHints
  {
    private void AddSystemGatewayHints()
    {
      // Math.Abs(Advancement - 3) <= 2 holds for advancement 1 through 5. At 0 the difference is
      // 3, so it fails, and at 6 it is also 3 and fails.
      AddCardStrategyHint("René \"Loup\" Arcemont: Party Animal")
        .GivesReasonToTrashTargetCardIf(_ => Math.Abs(_.Card.Advancement - 3) <= 2);

      // The play gate passes when strength is exactly 2 or is at least the funds available now.
      // The option picked is 1 once funds reach 10 (12 funds gives 1, 9 gives 0).
      AddCardStrategyHint("Wildcat Strike")
        .ProvidesCardEconomy(_ => 3, Timing.PlayEventOrOp)
        .ProvidesCreditEconomy(_ => 4, Timing.PlayEventOrOp, Uses.One)
        .OnlyPlayIf(_ => _.Card.Strength == 2 || _.Card.Strength >= _.FundsAvailableNow)
        .ChooseSimple(_ => _.FundsAvailableNow >= 10 ? 1 : 0);

      // OnlyActivateIf(_ => false) makes the activation gate fail in every state. The card choice
      // takes damaged-heap programs, cheapest first. It takes (MaxDamage - CurrentDamage) / 2 - 1
      // of them using integer division, so max 10 and current 3 give 7 / 2 - 1 = 2 cards. A count
      // of zero or less makes Take return an empty list.
      AddCardStrategyHint("Carnivore")
        .ProvidesMemoryUnits(1)
        .CanUse(For.ActivateToTrashOnAccess)
        .OnlyActivateIf(_ => false)
        .ChooseCards(_ => _.RunnerState.HeapDamaged
          .Where((x) => x.Card.Type == CardType.Program)
          .OrderBy(_ => Cost(_.Card))
          .Take((_.RunnerState.MaxDamage - _.RunnerState.CurrentDamage) / 2 - 1)
          .ToList()
        );

      // Inside the nested Any, _ is a subroutine. A breaker fits if any subroutine is EndGenerous
      // or EndTerminal, or if the ice reached through that subroutine is a Trap with no
      // unactivated subroutine. Install is refused while a Botulus already sits in the runner's
      // Archives.
      AddCardStrategyHint("Botulus")
        .IsCompatibleBreakerIf(_ => _.Ice.Subroutines.Any(_ => _.Spec.Type == SubroutineType.EndGenerous || _.Spec.Type == SubroutineType.EndTerminal || (_.Ice.EffectiveCardData.Type == CardType.Trap && !_.Ice.Subroutines.Any(_ => !_.Spec.Activated))))
        .OnlyInstallIf(_ => !_.RunnerState.Archives.Any(_ => _.Card.CardSpec.Name == Data.Cards.Botulus))
        ;

      AddCardStrategyHint("Buzzsaw")
        .OnlyInstallOneCopy()
        .AvoidInstallLastClick();

      AddCardStrategyHint("Cleaver")
        .OnlyInstallOneCopy()
        .AvoidInstallLastClick();

      // Keeping needs three virus cards in hand, but activating needs only two. The credit
      // estimate scales with that same virus count through Freq.
      AddCardStrategyHint("Fermenter")
        .ProvidesCreditEconomy(_ => Freq.Times(_.Hand.Count(_ => _.Card.Type == CardType.Virus)).Of(2), Timing.ClickAbility, Uses.One)
        .IsWorthKeepingIf(_ => _.Hand.Count(_ => _.Card.Type == CardType.Virus) >= 3)
        .OnlyActivateIf(_ => _.Hand.Count(_ => _.Card.Type == CardType.Virus) >= 2);

      // The install gate and the keep test both use LeechReservedMU as their memory reserve. Any
      // AccessCost subroutine also marks Leech as better than running.
      AddCardStrategyHint("Leech")
        .OnlyInstallIfWillNotClogMemory(RunnerStrategyParameters.LeechReservedMU)
        .IsWorthKeepingIf(_ => _.RunnerState.FreeMemory >= RunnerStrategyParameters.LeechReservedMU)
        .IsCompatibleBreakerIf(_ => _.Ice.Subroutines.Any(_ => _.Spec.Type == SubroutineType.TakeTag || _.Spec.Type == SubroutineType.MillCorp || _.Spec.Type == SubroutineType.AccessCost))
        .IsBetterActionThanRunIf(_ => _.Ice.Subroutines.Any(_ => _.Spec.Type == SubroutineType.AccessCost));

      AddCardStrategyHint("Cookbook")
        .IsBetterActionThanInstallIf(_ => _.Hand.Count(_ => _.Card.Type == CardType.Resource && _.SelectedCard != _.Card) >= 1)
        .IsWorthKeepingIf(_ => _.Hand.Count(_ => _.Card.Type == CardType.Resource) >= 2);

      // Caissa or Unity is looked up across Grip and then Heap, ordered by descending faction. If
      // neither is found, the fallback is the grip icebreaker program with the lowest memory cost.
      // The result is null when neither search finds a card.
      AddCardStrategyHint("Mutual Favor")
        .ChooseCard(_ =>
        {
          var cards = new[] { _.RunnerState.Grip, _.RunnerState.Heap }.SelectMany(_ => _)
            .Where(_ => _.Card.CardSpec.Name == Data.Cards.Caissa || _.Card.CardSpec.Name == Data.Cards.Unity)
            .OrderByDescending(_ => _.DataForDisplayCache.Faction)
            .FirstOrDefault();

          return cards ?? _.RunnerState.Grip
            .Where(_ => _.Card.Type == CardType.Program && _.Card.IsIcebreaker)
            .OrderBy(_ => _.Card.MemoryCost)
            .FirstOrDefault();
        })
        .CanUse(For.IcebreakerTutor)
        .OnlyPlayIf(_ => _.RunnerState.Heap.Any(_ => _.Card.CardSpec.Name == Data.Cards.Unity) && _.CardData.Strength.ValueOrDefault() <= 3)
        .ChooseResolutionTimeAction(_ => _.RunnerState.Heap.Any(_ => _.Card.CardSpec.Name == Data.Cards.Unity) ? AvailableActionModel.Yes("take Unity") : AvailableActionModel.No("find icebreaker"))
        .IsWorthKeepingIf(_ => _.RunnerState.Heap.Any(_ => _.Card.CardSpec.Name == Data.Cards.MutualFavor) || _.Hand.Count(_ => _.Card.Type == CardType.Resource) >= 4 || _.RunnerState.Grip.Any(_ => _.Card.CardSpec.Name == Data.Cards.Unity));

      AddCardStrategyHint("Tread Lightly")
        .OnlyPlayIf(_ => _.TwoRunOptions)
        .ProvidesAdditionalRunPotential(_ => 0.2, Timing.PlayEventOrOp);

      AddCardStrategyHint("Docklands Pass")
        .ProvidesAdditionalRunAccess(_ => 0.3, Timing.Installed);

      // Credits are given with infinite uses, but the activation gate never passes.
      AddCardStrategyHint("Pennyshaver")
        .ProvidesMemoryUnits(1)
        .ProvidesCreditEconomy(_ => 1, Timing.ClickAbility, Uses.Infinite)
        .OnlyActivateIf(_ => false); // Very bad at this.

      // A last-click install is still allowed once IsBeyondInterestingPurge is true.
      AddCardStrategyHint("Carmen")
        .OnlyInstallOneCopy()
        .AvoidInstallLastClickExceptIf(_ => _.IsBeyondInterestingPurge);

      AddCardStrategyHint("Marjanah")
        .OnlyInstallOneCopy()
        .AvoidInstallLastClick();

      // Install only while TranquilizerPromptsBlocked is exactly zero.
      AddCardStrategyHint("Tranquilizer")
        .OnlyInstallIf(_ => _.RunnerState.TranquilizerPromptsBlocked == 0);

      AddCardStrategyHint("Red Team")
        .OnlyInstallOneCopy()
        .ProvidesAdditionalRunPotential(_ => 0.2, Timing.ClickAbility)
        .OnlyActivateIf(_ => _.IsBetterActionInLaterTurns);

      // The ability is used if the card is naturally advanced or its curved advancement number is
      // below the target's advancement. Otherwise priority is passed. Cards other than Gang Sign
      // are taken from the grip, ClubHasStrength + 2 - Grip.Count of them. With strength 4 and a
      // grip of 3 that is 3 cards, and a negative count takes none.
      AddCardStrategyHint("Tāo Salonga: Telepresence Magician")
        .SelectTriggerOrPassPriority(_ => (IsNaturallyAdvanced(_.Card) || _.Card.CurvedAdvancementNumber(_.Card.Advancement) < _.Target.Advancement) ? PlayerActionType.UseAbility : PlayerActionType.Pass)
        .ChooseCards(_ => _.RunnerState.Grip.Where(_ => !_.Card.Identifier.EqualsIgnoreCase(Data.Cards.Gang_Sign)).Take((int)(_.Card.ClubHasStrength + 2 - _.RunnerState.Grip.Count)).ToList());

      AddCardStrategyHint("Creative Commission")
        .IsWorthKeepingIf(_ => _.Hand.Count(_ => _.Card.Identifier.EqualsIgnoreCase(Data.Cards.Paule_Scenario)) > 0)
        .ProvidesCreditEconomy(5, Timing.PlayEventOrOp, Uses.One)
        .OnlyPlayIf(_ => _.ActionPhase);

      // The keep test and the play gate share the same hand-size threshold of seven.
      AddCardStrategyHint("VRcation")
        .IsWorthKeepingIf(_ => _.Hand.Count >= 7)
        .ProvidesCardEconomy(4, Timing.PlayEventOrOp)
        .OnlyPlayIf(_ => _.Hand.Count >= 7);

      // The keep test and the install gate use the same count. That is facilities plus icebreakers
      // of printed strength above 1, and at least three are needed.
      AddCardStrategyHint("DZMZ Optimizer")
        .ProvidesMemoryUnits(1)
        .IsWorthKeepingIf(_ => _.Hand.Count(_ => _.Card.Type == CardType.Facility || (_.Card.IsIcebreaker && _.Card.CardSpec.Strength > 1)) >= 3)
        .ProvidesCreditEconomy(1, Timing.Installed, Uses.Infinite)
        .OnlyInstallIf(_ => _.Hand.Count(_ => _.Card.Type == CardType.Facility || (_.Card.IsIcebreaker && _.Card.CardSpec.Strength > 1)) >= 3);

      // Both branches answer Yes, and only the reason text changes. The first text is used when
      // Eminent Domain has a scored agenda, the next site offer costs nothing, and the current
      // ability cost exceeds the site's access cost.
      AddCardStrategyHint("Pantograph")
        .ProvidesMemoryUnits(1)
        .ChooseResolutionTimeAction(_ => _.Corp.Archives.ServerCards.EminentDomainScoredAgenda() != null && _.RunnerState.NextSiteOfferCost == 0 && _.RunnerState.CurrentSiteAbilityCost > _.RunnerState.CurrentSite.AccessCost
            ? AvailableActionModel.Yes("Remove access cost")
            : AvailableActionModel.Yes("Remove bio turf/black file cost"));

      // The trigger always chooses UseAbility. Activation is still held back unless
      // IsBetterActionThanDatasuckerNow is true.
      AddCardStrategyHint("Conduit")
        .IsWorthKeepingIf(_ => _.Hand.Count(_ => _.Card.Identifier == Data.Cards.Datasucker) >= 1 || _.CyberFeedCount >= 2)
        .OnlyInstallOneCopy()
        .AvoidInstallLastClick()
        .ProvidesAdditionalRunPotential(_ => 0.2, Timing.Installed)
        .ProvidesAdditionalRunAccess(_ => 0.1, Timing.ClickAbility)
        .SelectTriggerOrPassPriority(_ => PlayerActionType.UseAbility)
        .OnlyActivateIf(_ => _.IsBetterActionThanDatasuckerNow);

      AddCardStrategyHint("Echelon")
        .OnlyInstallOneCopy()
        .AvoidInstallLastClick();

      AddCardStrategyHint("Unity")
        .OnlyInstallOneCopy()
        .AvoidInstallLastClick();

      // Counters in hand are counted only when they are not Telework Contract itself, so two other
      // counter cards are needed.
      AddCardStrategyHint("Telework Contract")
        .IsWorthKeepingIf(_ => _.Hand.Count(_ => _.Card.IsCounter && !_.Card.Identifier.EqualsIgnoreCase(Data.Cards.Telework_Contract)) >= 2)
        .ProvidesCreditEconomy(3, Timing.ClickAbility, Uses.HostedCredits, 9);

      // This uses the same three-part condition as Pantograph's "Remove access cost" branch.
      AddCardStrategyHint("Jailbreak")
        .OnlyPlayIf(_ => _.Corp.Archives.ServerCards.EminentDomainScoredAgenda() != null && _.RunnerState.NextSiteOfferCost == 0 && _.RunnerState.CurrentSiteAbilityCost > _.RunnerState.CurrentSite.AccessCost)
        .ProvidesAdditionalRunAccess(_ => 0.5, Timing.PlayEventOrOp);

      // Play only against ice that is not neutralised and whose effective base strength is below
      // the runner's MU.
      AddCardStrategyHint("Overclock")
        .OnlyPlayIf(_ => !_.Ice.Neutralised && _.Ice.EffectiveBaseStrength < _.RunnerState.MU)
        .ProvidesRunAssistance(_ => 100, Timing.PlayEventOrOp);

      AddCardStrategyHint("Sure Gamble")
        .ProvidesCreditEconomy(9, Timing.PlayEventOrOp, Uses.One)
        .IsWorthKeepingIf(_ => _.RunnerState.Credits <= 12 || _.Hand.Count >= 15);

      // The install gate needs one free MU and a hand at least three over the base maximum. The
      // keep test is stricter: two free MU and fifteen cards.
      AddCardStrategyHint("T400 Memory Diamond")
        .ProvidesMemoryUnits(1)
        .IsWorthKeepingIf(_ => _.RunnerState.FreeMemory >= 2 && _.Hand.Count >= 15)
        .OnlyInstallIf(_ => _.RunnerState.FreeMemory >= 1 && _.Hand.Count >= RunnerState.BaseMaximumHandSize + 3)
        .IncreasesMaxHandSize(1);

      // Activate only against Funhouse, and only when a best accessible target exists.
      AddCardStrategyHint("Mayfly")
        .OnlyInstallOneCopy()
        .AvoidInstallLastClick()
        .OnlyActivateIf(_ => _.Ice.Identifier == Data.Ice.Funhouse && _.BestAccessableTargetCardHintData is not null);

      // Install needs one free MU, but activation needs two.
      AddCardStrategyHint("Smartware Distributor")
        .ProvidesCreditEconomy(1, Timing.StartOfTurn, Uses.HostedCredits)
        .ProvidesCreditEconomy(0, Timing.ClickAbility, Uses.One)
        .OnlyInstallIf(_ => _.RunnerState.FreeMemory >= 1)
        .OnlyActivateIf(_ => _.RunnerState.FreeMemory >= 2)
        .AvoidInstallLastClick();

      // The same five-part condition drives both values, so when it holds the card adds 1 card
      // economy and lowers basic draw by 1. Both values are 0 otherwise. The condition is: not
      // threat level one, not a basic draw in the action phase, not the final draw, at least two
      // cards in hand, and a zero skip counter.
      AddCardStrategyHint("Verbal Plasticity")
        .ProvidesCardEconomy(_ => !_.IsThreathLevelOne && !_.IsBasicDrawInActionPhase && !_.IsFinalDraw && _.Hand.Count >= 2 && _.Player.SkipTheirClickForVerbalPlasticity == 0 ? 1 : 0, Timing.Installed)
        .ModifiesBasicDraw(_ => !_.IsThreathLevelOne && !_.IsBasicDrawInActionPhase && !_.IsFinalDraw && _.Hand.Count >= 2 && _.Player.SkipTheirClickForVerbalPlasticity == 0 ? -1 : 0);

      // Only Stack cards with advancement 6 or more qualify, and the highest comes first. The
      // result is null if none qualify.
      AddCardStrategyHint("Haas-Bioroid: Precision Design")
        .ChooseCard(_ => _.Stack.Where(_ => _.Advancement >= 6).OrderByDescending(_ => _.Advancement).FirstOrDefault());

      // Rez only in the action phase with one click or fewer left and at least one asset in hand.
      AddCardStrategyHint("Nico Campaign")
        .OnlyRezIf(_ => _.ActionPhase && _.Player.Clicks <= 1 && _.Hand.Count(_ => _.Card.Type == CardType.Asset) > 0)
        .ProvidesCreditEconomy(3, Timing.StartOfTurn, Uses.HostedCredits, 9);

      // nameof yields only the final identifier, so this checks whether DecisionCacheString ends
      // with "action". If it does, the card answers "skip". The card choice is the heap card with
      // the largest memory cost.
      AddCardStrategyHint("Ansel 1.0")
        .IsCompatibleBreakerIf(_ => true)
        .ChooseCard(_ => _.RunnerState.Heap.OrderByDescending(_ => _.Card.MemoryCost).FirstOrDefault())
        .ChooseResolutionTimeAction(_ => _.DecisionCacheString.EndsWith(nameof(Card_Ansel1_0.action)) ? AvailableActionModel.No("skip") : AvailableActionModel.Yes("resolve"));

      // Poor heuristic
      AddCardStrategyHint("Brân 1.0")
        .IsCompatibleBreakerIf(_ => true)
        .ChooseResolutionTimeAction(_ => _.DecisionCacheString.EndsWith(nameof(Card_Bran1_0.action)) ? AvailableActionModel.No("skip") : AvailableActionModel.Yes("resolve"))
        .PrioritiseSubsToBreak(_ => _.Ice.Subroutines.Select((_, i) => i).ToList())
        ;

      // Fast advance now is allowed in the action phase on a server card with advancement 2 or
      // less. The play gate itself never passes.
      AddCardStrategyHint("Seamless Launch")
        .CanUseIf(For.FastAdvanceNow, _ => _.ActionPhase && _.Server.Card.Advancement <= 2)
        .OnlyPlayIf(_ => false)
        .CanUse(For.FastAdvanceLater);

      // The choice is the final card of Hq, so Hq must hold at least one card when this selector
      // runs.
      AddCardStrategyHint("Sprint")
        .ProvidesCardEconomy(3, Timing.PlayEventOrOp)
        .ChooseCards(_ => new List<CardInstance> { _.RunnerState.Hq.Last() })
        .ProvidesFloodRescue(2);

      // The rez gate passes with black files one below BlackFilesMinForOperation. For example, a
      // minimum of 3 allows rez at 2. Option 1 is chosen only when the cached purge comparison
      // favours the black-file ability.
      AddCardStrategyHint("Manegarm Skunkworks")
        .ProvidesDefence(_ => 4)
        .OnlyInstallIf(_ => (_.FullNetworkExceptSkunkworks || _.FortyEightHoursGrace) && _.ServerWithTargetDataProgramNotDataRaven.Card.Hosting.ContentsAndPrepended!.Any(_ => _.Card.CardSpec.Name == Data.Cards.Datasucker) && _.TargetDataProgramNotDataRaven.Card.CardSpec.Name != Data.Cards.Datasucker && _.ManegarmReleasePossible)
        .OnlyRezIf(_ => (_.FullNetworkExceptSkunkworks || _.FortyEightHoursGrace) && _.RunnerState.BlackFiles >= RunnerState.BlackFilesMinForOperation - 1)
        .ChooseSimple(_ => _.BlackFilePurgeAbilityBetterThanDatasuckerCache ? 1 : 0);

      AddCardStrategyHint("Longevity Serum")
        .ChooseCards(_ => _.RunnerState.Grip.ToList());

      // 3 / 2 + 1 is integer arithmetic and equals 2. So the advancement limit is 5 when
      // EconomyNow is at least 2, and 4 otherwise.
      AddCardStrategyHint("Urtica Cipher")
        .LimitAdvancementTo(_ => _.EconomyNow >= 3 / 2 + 1 ? 5 : 4)
        .IsObsoleteInstalledIf(_ => _.Ice.Advancement == 6 && _.Ice.Spec.Type == IceType.Sentry)
        .OnlyTrashOnAccessIf(_ => _.AdvancementCost >= 4);

      // Only a response that selected YesAction is overridden, using the session's
      // NextConsecutiveServerPower(true).
      AddCardStrategyHint("Diviner")
        .OverrideBFSSessionResponseIf((_, r) => r.SelectedAction == AvailableAction.YesAction, (s, _) => s.NextConsecutiveServerPower(true));

      // The card-choice ranking scores facilities 5, programs 2 and every other non-identity card
      // 1, and Minimum uses that score.
      AddCardStrategyHint("Hansei Review")
        .ProvidesCreditEconomy(10, Timing.PlayEventOrOp, Drawback.Discard)
        .OnlyPlayIf(_ => _.FreeClicks >= 2 && _.RunnerState.Grip.Count >= 2 && _.Hand.Count >= 6)
        .ChooseCard(_ => _.RunnerState.NonIdentityCards.Minimum(_ => _.Card.Type == CardType.Facility ? 5 : _.Card.Type == CardType.Program ? 2 : 1));

      AddCardStrategyHint("Neurospike")
        .CanUse(For.DamageOperation);

      // Rez needs two clicks and a hand of at least RepeatReorganizingMotherboard + 5. The
      // selector sorts ascending, so other cards (-40) come first, then play-timed credit cards
      // (-10), revealed-only ice (2), and remotes and other ice (10). It takes as many as the
      // player has clicks.
      AddCardStrategyHint("Anoetic Void")
        .ProvidesDefence(_ => 4)
        .OnlyRezIf(_ => _.Player.Clicks >= 2 && _.Hand.Count >= _.Player.RepeatReorganizingMotherboard + 5)
        .SelectTriggerOrPassPriority(_ => PlayerActionType.UseAbility)
        .ChooseCards(_ => _.Hand
          .Where(_ => _.Card.Type != CardType.Agenda)
          .OrderBy(_ => /* Prioritise key cards */ _.Card.Type == CardType.Remote ? 10 : /* After every other ice has been breached */ _.Card.RevealedOnlyBy && _.Card.Type == CardType.Ice ? 2 : _.Card.Type == CardType.Ice ? 10 : _.HasCreditEconomyOptionalTiming[Timing.PlayEventOrOp] ? -10 : /* Do not hop out if the run is only for agenda points */ -40)
          .Take(_.Player.Clicks)
          .ToList()
        )
        .CanUse(For.ActivationIsRunSuccess);

      AddCardStrategyHint("NBN: Reality Plus")
        .ChooseSimple(_ => 1);

      // Rez and activation both need more than one ice in the server. The chosen cards are the two
      // grip cards with the largest memory cost.
      AddCardStrategyHint("Spin Doctor")
        .OnlyInstallIf(_ => _.Hand.Count(_ => _.Card.Type == CardType.Ice && _.Card.CardSpec.Name != Data.Cards.Spin_Doctor) >= 1)
        .ProvidesCardEconomy(2, Timing.Rez)
        .OnlyRezIf(_ => _.Server.IceInstalled.Count > 1)
        .OnlyActivateIf(_ => _.Server.IceInstalled.Count > 1)
        .ChooseCards(_ => _.RunnerState.Grip.OrderByDescending(_ => _.Card.MemoryCost).Take(2).ToList())
        .ProvidesFloodRescue(2);

      AddCardStrategyHint("Ping")
        .OnlyRezIf(_ => _.CurrentStrengthIsObsolete);

      // The last play condition needs PreSecondAction of at least RepeatReorganizingMotherboard *
      // 9 - CardsWillingToDiscardExceptRepeatReorg * 2. With 1 and 2 that is 9 - 4 = 5. The option
      // is 1 only when the chained comparisons resolve to FirstCard.
      AddCardStrategyHint("Predictive Planogram")
        .ProvidesCreditEconomy(3, Timing.PlayEventOrOp, Uses.One)
        .ProvidesCardEconomy(3, Timing.PlayEventOrOp)
        .OnlyPlayIf(_ => _.CardsWillingToDiscardExceptRepeatReorg > 0
          && _.Player.RepeatReorganizingMotherboard > 0
          && (_.Corp.Clicks >= 2 || _.FourCreditExpectedEconomy.PreSecondAction <= 2 || _.TestoingUnlikely)
          && _.FourCreditExpectedEconomy.PreSecondAction >= _.Player.RepeatReorganizingMotherboard * 9 - _.CardsWillingToDiscardExceptRepeatReorg * 2
        )
        .ChooseSimple(_ =>
          _.CardsWillingToDiscardExceptRepeatReorg
            .Comparing(_ => _.Card.Type == CardType.Agenda ? _.Card.AgendaPoints : _.FourCreditExpectedEconomy.PreSecondAction > 5 * _.Corp.Clicks && _.Card.Type == CardType.Asset ? 10 : 0)
            .Comparing(_ => _.Card.Type == CardType.Remote ? 10 : 0)
            .Comparing(_ => _.Card.Type == CardType.Ice ? 10 : 0)
            .Comparing(_ => _.Card.Type == CardType.Asset ? 10 : 0)
            .Result == CardInstanceChoices.FirstCard ? 1 : 0
        );

      // As with Ansel, the check is for a trailing "action", and option 1 is picked on a match.
      AddCardStrategyHint("Public Trail")
        .CanUse(For.TagOperation)
        .ChooseSimple(_ => _.DecisionCacheString.EndsWith(nameof(Card_PublicTrail.action)) ? 1 : 0);

      // Defence is 4 when both abilities are expected to resolve, 3 for a face-up card, and 2
      // otherwise. Rez needs advancement of exactly 2 or PreSecondAction of 6 or less.
      AddCardStrategyHint("AMAZE Amusements")
        .ProvidesDefence(_ => _.CongruentForRezAbilityData.ChooseAbilityToUse == AbilityData.ExpectToResolveBothAbilities ? 4 : _.CardInstanceData.Card.FaceUp ? 3 : 2)
        .OnlyInstallIf(_ => _.Ice.FindAccessableNonCorpCardInServer(includeRemotes: false) != null)
        .OnlyRezIf(_ => _.Ice.Advancement == 2 || _.FourCreditExpectedEconomy.PreSecondAction <= 6);

      AddCardStrategyHint("Above the Law")
        .ChooseCard(_ => _.RunnerState.ResourcesAndProgramsTrashable.Where(_ => _.Card.Is101ProgramOrResource).OrderByDescending(_ => _.Card.MemoryCost).FirstOrDefault());

      // The advancement limit is 4 under the one-credit expectation and 3 otherwise. Rez waits for
      // the two-credit expectation. The trigger fires only when the next expectation is one
      // credit.
      AddCardStrategyHint("Clearinghouse")
        .LimitAdvancementTo(_ => _.GainCreditOperationForExpectedData == GainCreditOperationFor.MaximiseCreditsForExpectOneCredit ? 4 : 3)
        .CanUse(For.OverAdvance)
        .OnlyRezIf(_ => _.GainCreditOperationForExpectedData == GainCreditOperationFor.MaximiseCreditsForExpectTwoCredits)
        .SelectTriggerOrPassPriority(_ => _.NextNewGainCreditOperationForExpectedData == GainCreditOperationFor.MaximiseCreditsForExpectOneCredit ? PlayerActionType.UseAbility : PlayerActionType.Pass);

      // Option 1 is chosen when 3 or fewer agenda points remain. The trash target is ranked by
      // agenda points, then by memory cost, both descending.
      AddCardStrategyHint("Ballista")
        .ChooseSimple(_ => _.EffectiveAgendaOutstanding <= 3 ? 1 : 0)
        .ChooseCard(_ => _.RunnerState.ResourcesAndProgramsTrashable.OrderByDescending(_ => _.Card.CardSpec.AgendaPoints).ThenByDescending(_ => _.Card.MemoryCost).FirstOrDefault());

      // GetValueOrDefault treats a null result as false, so an unknown value gives the limit of 7.
      AddCardStrategyHint("Pharos")
        .LimitAdvancementTo(_ => _.AdvancementCanGainSingleStrength.GetValueOrDefault() ? 9 : 7)
        .CanGainStrength();

      AddCardStrategyHint("Government Subsidy")
        .ProvidesCreditEconomy(15, Timing.PlayEventOrOp, Uses.One);

      // Target selection matches Ballista's ranking.
      AddCardStrategyHint("Retribution")
        .CanUse(For.TagPunishment)
        .ChooseCard(_ => _.RunnerState.ResourcesAndProgramsTrashable.OrderByDescending(_ => _.Card.CardSpec.AgendaPoints).ThenByDescending(_ => _.Card.MemoryCost).FirstOrDefault());

      // Ability value is Advancement * 4 + 2, so three advancements give 14.
      AddCardStrategyHint("Malapert Data Vault")
        .CanUpgradeScoringIf(_ => _.AdvancementCost >= 4)
        .ProvidesAbilityUseValue(_ => _.Advancement * 4 + 2)
        .ChooseCard(_ => _.RunnerState.Grip.Where(_ => _.Card.Is101ProgramOrResource).MaxOrDefault(_ => _.Card.MemoryCost));

      // A tie between the before and after expectations declines the draw.
      AddCardStrategyHint("Send a Message")
        .ChooseResolutionTimeAction(_ => _.Player.SendAMessageExpectedBefore >= _.Player.SendAMessageExpectedAfter ? AvailableActionModel.No("no draw") : AvailableActionModel.Yes("draw"));

      AddCardStrategyHint("Superconducting Hub")
        .SelectTriggerOrPassPriority(_ => _.CurrentStrengthIsObsolete ? PlayerActionType.UseAbility : PlayerActionType.Pass);

      // The install gate never passes. In the copy exception, && binds tighter than ||. So the
      // exception holds at advancement 2 or more, or when threat is not above one and the server
      // identifier lacks the site marker.
      AddCardStrategyHint("Regolith Mining License")
        .OnlyRezIf(_ => _.ThreatLevelGreaterThanOne)
        .ProvidesCreditEconomy(3, Timing.ClickAbility, Uses.HostedCredits, 15)
        .OnlyInstallIf(_ => false)
        .OnlyInstallOneCopyExceptIf(_ => _.Card.Advancement >= 2 || !_.ThreatLevelGreaterThanOne && !_.Server.Identifier.Contains(ServerIdentifierData.ForSiteUseNameForServerEndingWithIndex));

      AddCardStrategyHint("Palisade")
        .PreferRemoteServer()
        .CanGainStrength();

      AddCardStrategyHint("Hedge Fund")
        .ProvidesCreditEconomy(9, Timing.PlayEventOrOp, Uses.One);
    }
  }
}
