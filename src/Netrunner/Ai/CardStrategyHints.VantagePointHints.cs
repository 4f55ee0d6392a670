/*
 * Registers strategy hints for a set of cards and provides helpers that choose among runner
 * install options. Each AddCardStrategyHint call returns a builder, and the chained calls attach
 * rules to it: conditions for when a card may be played, installed, activated or rezzed, value
 * estimates tied to a Timing, and callbacks that make the card's choices. Many chains pass method
 * groups of this class instead of lambdas. The helpers at the end turn the programs in the heap
 * into legal install actions with AllAvailableActions. GoodRunnerTargetOrPassPriority then ranks
 * those installs to pick one, or to report that passing priority ranks higher.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
   public partial class CardStrategyHints
   {
      /// <summary>
      /// Builds the whole hint set for these cards in one pass, one builder chain per card title.
      /// </summary>
      private void AddVantagePointHints()
      {
         // Chain Reaction counts as a rare-opportunity action and is played only on the runner's
         // own action with a click left. Its run potential is 10 per card in data.Shuffle, so 3
         // cards give 30. Its choices come from Shuffle when that is non-empty, otherwise from the
         // runner's Grip, and identity cards are always removed from the choices.
         AddCardStrategyHint("Chain Reaction")
            .CanUse(For.RareOpportunityAction)
            .OnlyPlayIf(data => data.GameState.ActiveSideForAction == PlayerSide.Runner &&
                                data.GameState.ActivePlayer.ClickCounter >= 1)
            .ProvidesAdditionalRunPotential(data => data.Shuffle.Count * 10, Timing.InHand)
            .ChooseCards(data =>
               (data.Shuffle.Count > 0
                   ? data.Shuffle
                   : data.GameState.Players[(int)PlayerSide.Runner].Grip)
               .Where(c => !c.Types.Contains(CardType.Identity))
               .ToList());
         // Take a Dive is playable only while the running server holds an agenda that is either
         // listed in the corporation's OptionalAbilityAccessedIds or reached by an access of more
         // than one card. It also needs a click and a different card in hand named Corsair or
         // Lampades; the instance check stops the card from satisfying its own requirement.
         AddCardStrategyHint("Take a Dive")
            .OnlyPlayIf(data => data.GameState.ActiveSideForAction == PlayerSide.Runner &&
                                data.GameState.FirstCardInRunningServerContainer(c => c.Info.Type == CardType.Agenda &&
                                   (data.GameState.Corporation.OptionalAbilityAccessedIds.Contains(c.InstanceId) ||
                                    data.GameState.ActiveAccess.AmountToAccess > 1)) != null)
            .ProvidesAdditionalRunPotential(data => 10, Timing.PlayEventOrOp)
            .HasAdditionalRunRequirement(data => data.GameState.ActivePlayer.Clicks > 0 &&
                                                 data.GameState.ActivePlayer.Hand
                                                    .Any(c => c.InstanceId != data.CardInstance.InstanceId &&
                                                              (c.Names.Contains("Corsair") ||
                                                               c.Names.Contains("Lampades"))));
         // A flat run-assistance value of 4 for as long as it is installed.
         AddCardStrategyHint("The Tungsten Tailor")
            .ProvidesRunAssistance(data => 4, Timing.Installed);
         AddCardStrategyHint("Corsair")
            .RequiresStealthCredits();
         // Lampades activates to trash on access only on the runner's action with a click, during
         // an active run, and only when the credit count from
         // Corporation.GetNumberOfCreditsCanAccess reaches the tuned
         // LampadesStealthCreditsRequired parameter.
         AddCardStrategyHint("Lampades")
            .RequiresStealthCredits()
            .OnlyInstallIfWillNotClogMemory(3)
            .CanUse(For.ActivateToTrashOnAccess)
            .OnlyActivateIf(data => data.GameState.ActiveSideForAction == PlayerSide.Runner &&
                                    data.GameState.ActivePlayer.ClickCounter >= 1 &&
                                    data.GameState.ActiveRun != null &&
                                    Corporation.GetNumberOfCreditsCanAccess(data.GameState, true) >=
                                    data.RunnerStrategyHints.RunnerStrategyParameters.LampadesStealthCreditsRequired);
         // Hackerspace installs only when at least one InstallBreaker-purpose action is available.
         // It is kept only while memory units meet MinMemoryUnitsForHackerspace. It beats an
         // install when no icebreaker purchase is available, and an action named "Rez" is
         // preferred instead when PreferGrubberOverAffordableUpgrade returns true.
         AddCardStrategyHint("Hackerspace")
            .OnlyInstallIf(data => data.GameState.ActiveSideForAction == PlayerSide.Runner &&
                                   ActionAvailableForPurposes(data,
                                                              new[] {AvailableActionsForPurpose.InstallBreaker}) > 0)
            .IsWorthKeepingIf(data => data.GameState.ActivePlayer.MemoryUnits >=
                                      data.RunnerStrategyHints.RunnerStrategyParameters.MinMemoryUnitsForHackerspace)
            .IsBetterActionThanInstallIf(data => ActionAvailableForPurposes(data,
                                                                    ActionsForPurposes.IcebreakerPurchase.ToArray()) == 0)
            .IsBetterActionInsteadIf(data => PreferGrubberOverAffordableUpgrade(data), aam => aam.Name == "Rez");
         // Installation is gated by OnlyOnceHintUsed; once installed it adds a flat 6 run
         // potential.
         AddCardStrategyHint("Nurse Hạnh")
            .OnlyInstallIf(data => data.GameState.ActiveSideForAction == PlayerSide.Runner &&
                                   OnlyOnceHintUsed(data))
            .ProvidesAdditionalRunPotential(data => 6, Timing.Installed);
         // Because && binds tighter than ||, each state is paired with its own click check:
         // installed with Clicks above zero, or in hand with ClickCounter of at least one.
         AddCardStrategyHint("Stick and Poke")
            .IsWorthKeepingIf(data =>
               (data.CardInstance.State == CardState.Installed && data.GameState.ActivePlayer.Clicks > 0 ||
                data.CardInstance.State == CardState.Hand &&
                data.GameState.ActivePlayer.ClickCounter >= 1));
         // Activates only with a click and at least one tag, and values each use as removing one
         // tag.
         AddCardStrategyHint("Virtual Intelligence, P.I.: \"You Can Call Me Vic\"")
            .OnlyActivateIf(data => data.GameState.ActiveSideForAction == PlayerSide.Runner &&
                                    data.GameState.ActivePlayer.ClickCounter >= 1 &&
                                    data.GameState.ActivePlayer.Tags > 0)
            .ProvidesTagRemoval(data => 1, Timing.ClickAbility);
         // By operator precedence this reads as: runner's action and either (HQ is empty, an
         // installed card is an active agenda in progress, and a click remains) or the card's Zone
         // contains the active player's Stack. The second branch ignores clicks and HQ.
         AddCardStrategyHint("Kompromat")
            .OnlyPlayIf(data => data.GameState.ActiveSideForAction == PlayerSide.Runner &&
                                (!data.GameState.Corporation.Hq.Any() &&
                                 data.GameState.Corporation.InstalledCards.Any(c => c.IsActiveAgendaInProgress()) &&
                                 data.GameState.ActivePlayer.ClickCounter >= 1 ||
                                 data.CardInstance.Zone.Contains(data.GameState.ActivePlayer.Stack)))
            .ProvidesAdditionalRunPotential(data => 40, Timing.PlayEventOrOp);
         // Sell Out is valued at 4 credits and 2 cards. It is played with a click when any of
         // three tests passes: the grip holds at least 6 cards, the hand holds at least 6
         // resources, hardware or programs, or some hand card appears among the lowest-value cards
         // to give up for a credit need. That need is ClickCounter * 2 + 1 plus the card's own
         // first cost. With 2 clicks and a cost of 3 it is 2 * 2 + 1 + 3 = 8.
         AddCardStrategyHint("Sell Out")
            .ProvidesCreditEconomy(4, Timing.PlayEventOrOp)
            .ProvidesCardEconomy(2, Timing.PlayEventOrOp)
            .OnlyPlayIf(data => data.GameState.ActiveSideForAction == PlayerSide.Runner &&
                                data.GameState.ActivePlayer.ClickCounter >= 1 && 
                                (data.GameState.ActivePlayer.Grip.Count >= 6 ||
                                 data.GameState.ActivePlayer.Hand.Count(c =>
                                    c.Types.Contains(CardType.Resource) ||
                                    c.Types.Contains(CardType.Hardware) ||
                                    c.Types.Contains(CardType.Program)) >= 6 ||
                                 data.GameState.ActivePlayer.Hand
                                    .FirstOrDefault(c => c.HasSharedStrategyHint(data, hints => hints
                                       .LowestValueCardsInGripIfCreditsNeeded(data.GameState.ActivePlayer
                                                                                 .ClickCounter * 2 + 1 +
                                                                              GetFirstCost(c.Id, data.GameState, false,
                                                                                 c.GetPlayCost(data.GameState.ActivePlayer.Grip.Count
                                                                                                  .GetValueOrDefault(5)),
                                                                                 unmodified: true))
                                       .Any(c2 => c2.InstanceId == c.InstanceId))) != null))
            .ChooseCard(data =>
               data.GameState.Players[(int)PlayerSide.Runner].Grip
                   .OrderBy(c => c.GetBaseStrategicValue(data.GameState, false))
                   .FirstOrDefault(c => c.Info.Type == CardType.Resource || c.Info.Type == CardType.Hardware || c.Info.Type == CardType.Program));
         // Tailgate is played only with a click and at most 4 cards in grip. It adds one access
         // when a hand card's Id equals "Corsair", otherwise zero.
         AddCardStrategyHint("Tailgate")
            .OnlyPlayIf(data => data.GameState.ActiveSideForAction == PlayerSide.Runner &&
                                data.GameState.ActivePlayer.ClickCounter >= 1 &&
                                data.GameState.ActivePlayer.Grip.Count <= 4)
            .ProvidesAdditionalRunAccess(data => data.GameState.ActivePlayer.Hand.Any(c2 => c2.Id.Equals("Corsair")) ? 1 : 0, Timing.PlayEventOrOp);
         // Borrowed Goods installs when either no card-purchase action or no priority install in
         // hand is available, and counts as 1 memory unit. When no card-purchase action exists,
         // any other action is preferred, since the filter is null.
         AddCardStrategyHint("Borrowed Goods")
            .OnlyInstallIf(
               data => ActionAvailableForPurposes(data, ActionsForPurposes.CardPurchase.ToArray()) == 0 ||
                       ActionAvailableForPurposes(data, ActionsForPurposes.PriorityInstallsInHand
                                                                          .ToArray()) == 0)
            .ProvidesMemoryUnits(1)
            .IsBetterActionInsteadIf(
               data => ActionAvailableForPurposes(data, ActionsForPurposes.CardPurchase
                                                                          .ToArray()) == 0,
               null);
         AddCardStrategyHint("Rotary")
            .ProvidesAdditionalRunAccess(RotaryAdditionalRunAccess, Timing.Installed)
            .ChooseSimple(ChooseRotaryOption);
         // Baker combines install and activation conditions, click-ability run assistance, an
         // extra run requirement, a chance to backdoor from Archives and a simple-choice callback,
         // all as method groups.
         AddCardStrategyHint("Baker")
            .OnlyInstallIf(ShouldInstallBaker)
            .OnlyActivateIf(ShouldActivateBaker)
            .ProvidesRunAssistance(BakerRunAssistance, Timing.ClickAbility)
            .HasAdditionalRunRequirement(BakerHasAdditionalRunRequirement)
            .ProvidesChanceBackdoorFromArchives(BakerBackdoorChance)
            .ChooseSimple(ChooseBakerOption);
         AddCardStrategyHint("Underdome Irregulars")
            .OnlyInstallIf(ShouldInstallUnderdomeIrregulars)
            .ProvidesCardEconomy(UnderdomeIrregularsCardEconomy, Timing.Installed)
            .ProvidesTagRemoval(UnderdomeIrregularsTagRemoval, Timing.Installed)
            .ModifiesMaxTags(UnderdomeIrregularsMaxTagsModifier)
            .ChooseSimple(ChooseUnderdomeIrregularsOption);
         AddCardStrategyHint("Aircheck")
            .OnlyPlayIf(ShouldPlayAircheck)
            .ProvidesRunAssistance(AircheckRunAssistance, Timing.PlayEventOrOp);
         AddCardStrategyHint("Beta Build")
            .CanUse(For.IcebreakerTutor)
            .OnlyPlayIf(ShouldPlayBetaBuild)
            .IsWorthKeepingIf(IsBetaBuildWorthKeeping)
            .ProvidesRunAssistance(BetaBuildRunAssistance, Timing.PlayEventOrOp)
            .ProvidesAdditionalRunAccess(BetaBuildAdditionalRunAccess, Timing.PlayEventOrOp)
            .ProvidesAdditionalRunPotential(BetaBuildAdditionalRunPotential, Timing.PlayEventOrOp)
            .ChooseCard(ChooseBetaBuildCard)
            .ChooseResolutionTimeAction(ChooseBetaBuildResolutionAction);
         AddCardStrategyHint("Methuselah")
            .ChooseSimple(ChooseMethuselahOption)
            .ChooseCard(ChooseMethuselahCard);
         AddCardStrategyHint("Touchstone")
            .IsWorthKeepingIf(IsTouchstoneWorthKeeping)
            .IsBetterActionThanPlayIf(IsTouchstoneBetterThanPlay);
         // Read-Write Share reserves RunnerStrategyParameters.ReadWriteShareReservedMU before
         // installing, then also has to pass ShouldInstallReadWriteShare. Its trigger, card choice
         // and activation each have their own callback.
         AddCardStrategyHint("Read-Write Share")
            .ProvidesCardFiltering(1)
            .OnlyInstallIfWillNotClogMemory(RunnerStrategyParameters.ReadWriteShareReservedMU)
            .OnlyInstallIf(ShouldInstallReadWriteShare)
            .SelectTriggerOrPassPriority(SelectReadWriteShareTriggerOrPass)
            .ChooseCard(ChooseReadWriteShareCard)
            .OnlyActivateIf(ShouldActivateReadWriteShare);
         AddCardStrategyHint("Sipa")
            .ProvidesRunAssistance(SipaRunAssistance, Timing.Installed)
            .OnlyInstallIfWillNotClogMemory(RunnerStrategyParameters.SipaReservedMU)
            .OnlySelectTriggerIf(ShouldSelectSipaTrigger)
            .OnlyPassTriggerIf(ShouldPassSipaTrigger)
            .ChooseCard(ChooseSipaCard);
         // Stowaway keeps 3 memory units free, is valued at 2 credits with unlimited uses while
         // installed, and must also pass ShouldInstallStowaway.
         AddCardStrategyHint("Stowaway")
            .OnlyInstallIfWillNotClogMemory(3)
            .ProvidesCreditEconomy(2, Timing.Installed, Uses.Infinite)
            .OnlyInstallIf(ShouldInstallStowaway);
         AddCardStrategyHint("Word on the Street")
            .IsWorthKeepingIf(IsWordOnTheStreetWorthKeeping)
            .OnlyInstallIf(ShouldInstallWordOnTheStreet)
            .ExcludesActions(WordOnTheStreetExcludedActions);
         AddCardStrategyHint("Synchrocyclotron")
            .OnlyRezIf(ShouldRezSynchrocyclotron)
            .IsBetterActionThanPlayIf(IsSynchrocyclotronBetterThanPlay);
         AddCardStrategyHint("Ansel 2.0")
            .IsCompatibleBreakerIf(IsAnselCompatibleBreaker)
            .ChooseCard(ChooseAnselCard)
            .ChooseResolutionTimeAction(ChooseAnselResolutionAction);
         AddCardStrategyHint("Sleipnir")
            .ChooseSimple(ChooseSleipnirOption)
            .ChooseCard(ChooseSleipnirCard);
         AddCardStrategyHint("Caveat Emptor")
            .ProvidesCreditEconomy(CaveatEmptorCreditEconomy, Timing.PlayEventOrOp)
            .ChooseSimple(ChooseCaveatEmptorOption);
         AddCardStrategyHint("realloc()")
            .ProvidesCreditEconomy(ReallocCreditEconomy, Timing.PlayEventOrOp)
            .OnlyPlayIf(ShouldPlayRealloc)
            .ChooseCards(ChooseReallocCards);
         AddCardStrategyHint("Retirement Plan")
            .OnlyPlayIf(ShouldPlayRetirementPlan)
            .IsBetterActionInsteadIf(IsRetirementPlanBetterInstead, null)
            .ChooseResolutionTimeAction(ChooseRetirementPlanResolutionAction);
         // Perfect Recall is limited to one installed copy, and its install, rez and activation
         // each go through their own condition.
         AddCardStrategyHint("Perfect Recall")
            .OnlyInstallOneCopy()
            .ProvidesDefence(PerfectRecallDefence)
            .OnlyInstallIf(ShouldInstallPerfectRecall)
            .OnlyRezIf(ShouldRezPerfectRecall)
            .OnlyActivateIf(ShouldActivatePerfectRecall)
            .ChooseCard(ChoosePerfectRecallCard);
         AddCardStrategyHint("Lotus Haze")
            .CanUseIf(For.MoveRezzedUpgrade, CanLotusHazeMoveRezzedUpgrade)
            .OnlyActivateIf(ShouldActivateLotusHaze)
            .ChooseCards(ChooseLotusHazeCards)
            .ChooseServers(ChooseLotusHazeServers);
         AddCardStrategyHint("Esca")
            .IsObsoleteInstalledIf(IsEscaObsolete);
         AddCardStrategyHint("ezaM")
            .OnlyActivateIf(ShouldActivateEzam)
            .ChooseCard(ChooseEzamCard)
            .ChooseSimple(ChooseEzamOption);
         AddCardStrategyHint("Knowledge Seeker")
            .OnlyInstallIf(ShouldInstallKnowledgeSeeker)
            .OnlyRezIf(ShouldRezKnowledgeSeeker)
            .ModifiesIceProtectionValue(KnowledgeSeekerIceProtectionValue)
            .ChooseCardOrder(ChooseKnowledgeSeekerCardOrder);
         AddCardStrategyHint("Cultivate")
            .OnlyPlayIf(ShouldPlayCultivate)
            .IsBetterActionThanDrawIf(IsCultivateBetterThanDraw)
            .ChooseCard(ChooseCultivateCard)
            .ChooseCardOrder(ChooseCultivateCardOrder);
         AddCardStrategyHint("Unleash")
            .CanUse(For.TagPunishment)
            .OnlyPlayIf(ShouldPlayUnleash);
         AddCardStrategyHint("The Red Room")
            .CanUpgradeScoring()
            .OnlyInstallIf(ShouldInstallRedRoom)
            .ProvidesAbilityUseValue(RedRoomAbilityUseValue)
            .OnlyActivateIf(ShouldActivateRedRoom);
         AddCardStrategyHint("Editorial Division: Ad Nihilum")
            .SelectTriggerOrPassPriority(SelectEditorialDivisionTriggerOrPass)
            .ChooseCards(ChooseEditorialDivisionCards);
         AddCardStrategyHint("Magistrate Revontulet")
            .CanUpgradeScoringIf(CanMagistrateRevontuletUpgradeScoring)
            .OnlyRezIf(ShouldRezMagistrateRevontulet)
            .ModifiesRequiredExtraCreditsAtBreach(MagistrateRevontuletExtraCreditsAtBreach);
         AddCardStrategyHint("Nihilo Agent")
            .OnlyRezIf(ShouldRezNihiloAgent);
         AddCardStrategyHint("Grubber")
            .PreferRemoteServer();
         AddCardStrategyHint("Lethe")
            .ChooseCard(ChooseLetheCard)
            .ChooseSimple(ChooseLetheOption);
         // Flood the Market fast-advances now only when CanFloodTheMarketFastAdvanceNow allows it.
         // Its use for fast advancing later is granted without a condition.
         AddCardStrategyHint("Flood the Market")
            .OnlyPlayIf(ShouldPlayFloodTheMarket)
            .CanUseIf(For.FastAdvanceNow, CanFloodTheMarketFastAdvanceNow)
            .CanUse(For.FastAdvanceLater);
         AddCardStrategyHint("Scapegoat")
            .OnlyPlayIf(ShouldPlayScapegoat)
            .ChooseCard(ChooseScapegoatCard)
            .ChooseSimple(ChooseScapegoatOption);
         // Hype Machine counts as a rare opportunity only conditionally, but always as a way to
         // fast-advance now, with separate gates for activation, install and rez.
         AddCardStrategyHint("Hype Machine")
            .CanUseIf(For.RareOpportunityAction, CanHypeMachineBeRareOpportunity)
            .CanUse(For.FastAdvanceNow)
            .OnlyActivateIf(ShouldActivateHypeMachine)
            .OnlyInstallIf(ShouldInstallHypeMachine)
            .OnlyRezIf(ShouldRezHypeMachine)
            .ChooseCard(ChooseHypeMachineCard);
         AddCardStrategyHint("Sacrifice Zone Expansion")
            .SelectTriggerOrPassPriority(SelectSacrificeZoneExpansionTriggerOrPass);
         AddCardStrategyHint("Event Horizon")
            .OnlyActivateIf(ShouldActivateEventHorizon)
            .OnlyInstallIf(ShouldInstallEventHorizon);
         AddCardStrategyHint("Flywheel")
            .ChooseSimple(ChooseFlywheelOption);
         AddCardStrategyHint("Reanimation Protocol")
            .OnlyPlayIf(ShouldPlayReanimationProtocol)
            .ProvidesCreditEconomy(ReanimationProtocolCreditEconomy, Timing.PlayEventOrOp);
         AddCardStrategyHint("Let Them Dream")
            .ChooseSimple(ChooseLetThemDreamOption);
      }
      
      /// <summary>
      /// A static, thread-safe cache shared by every instance of the class: the outer map is keyed
      /// by a ulong, and each inner map goes from a string to a double score. The concurrent types
      /// let parallel callers add entries without extra locking.
      /// </summary>
      private static readonly ConcurrentDictionary<ulong, ConcurrentDictionary<string, double>> sCorpProtectionScoresByState =
         new ConcurrentDictionary<ulong, ConcurrentDictionary<string, double>>();

      /// <summary>
      /// A static, thread-safe map from a (ulong, bool) pair to a string key.
      /// </summary>
      private static readonly ConcurrentDictionary<(ulong, bool), string> sCorpServerToProtectKeyByState =
         new ConcurrentDictionary<(ulong, bool), string>();

      /// <summary>
      /// Filled once by BuildCreditValueTable when the class's static fields are initialised, and
      /// read-only afterwards.
      /// </summary>
      private static readonly double[] CreditValueTable = BuildCreditValueTable();

      /// <summary>
      /// A card id that resolves to no instance is never a target. Otherwise the card qualifies if
      /// it is an agenda, has Ambush among its final subtypes, or carries any advancement tokens.
      /// For example, an asset with 2 tokens qualifies even without Ambush.
      /// </summary>
      internal static bool IsPotentialCorpProtectionTarget(CGameState gameState, int cardId)
      {
         var card = gameState.GetInstanceFromId(cardId);
         if (card == null)
         {
            return false;
         }

         return card.Info.Type == CardType.Agenda ||
                card.GetFinalSubtypes().Contains(Subtype.Ambush) ||
                card.AdvancementTokens > 0;
      }

      /// <summary>
      /// Used as an ascending sort key, so ice the runner already knows comes before unknown ice.
      /// </summary>
      private int GetSortOrderForIceInNextServerNeededForAccess(CardInstance c)
      {
         return IsCardKnownToRunner(c) ? 0 : 1;
      }

      /// <summary>
      /// Passes the offered cards to GetBestTrashChoice, evaluated from the corporation's side with
      /// the flag set to false.
      /// </summary>
      private CardInstance ChooseTrashableCardInOpponentHand(CardChoiceForAbilityHintData data)
      {
         return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Corporation, false);
      }

      /// <summary>
      /// Uses Null.Include, so the check is true whenever the heap yields at least one legal
      /// program install. The ranking only decides which install is chosen, not whether one is.
      /// </summary>
      private bool GoodRunnerTargetOrPassPriorityCheck(AvailableActionsActionSpecificForPurposesHintData data)
      {
         return GoodRunnerTargetOrPassPriority(data.GameState, AllAvailableActions(data.GameState), Null.Include) != null;
      }
		 
		/// <summary>
		/// Delegates to GetBestIcebreakerFromListNotInGripOrInstalled over the offered cards.
		/// </summary>
		private CardInstance ChooseBestIcebreakerInGrip(CardChoiceForAbilityHintData data)
		{
			return GetBestIcebreakerFromListNotInGripOrInstalled(data.GameState, data.CardInstances);
		}

		/// <summary>
		/// Uses the default Null.Exclude, so it returns null unless the ranking puts an install
		/// first.
		/// </summary>
		private AvailableActionModel ChooseBestInstallsOrPassPriority(AvailableActionsHintData data)
		{
			return GoodRunnerTargetOrPassPriority(data.GameState, data.AvailableActionModels);
		}
		
		/// <summary>
		/// The same test as GoodRunnerTargetOrPassPriorityCheck, taking card-specific hint data
		/// instead.
		/// </summary>
		private bool GoodWordOnTheStreetTargetOrPassPriorityCheck(CardSpecificHintData data)
		{
			return GoodRunnerTargetOrPassPriority(data.GameState, AllAvailableActions(data.GameState), Null.Include) != null;
		}

		/// <summary>
		/// Picks an install action from availableActionModels. The allowNull setting decides
		/// between returning null and falling back to the first install when the ranking prefers
		/// passing priority.
		/// </summary>
		private AvailableActionModel GoodRunnerTargetOrPassPriority(CGameState gameState, List<AvailableActionModel> availableActionModels,
		                                                            Null allowNull = Null.Exclude)
		{
			// Only InstallRunner actions are candidates. With none, the result is null whatever
			// allowNull says.
			var installActions = availableActionModels
			                     .Where(aam => aam.Type == PlayerActionType.InstallRunner)
			                     .ToList();
			if (installActions.Count < 1)
			{
				return null;
			}
			// This maps every action in the input to its Card1Id instance, not only the install
			// actions.
			var installCards = availableActionModels
			                   .Select(aam => gameState.GetInstanceFromId(aam.Card1Id))
			                   .ToList();
			// PriorityOnly is turned on exactly when null results are allowed, so the two settings
			// change together.
			var recurCards = GetBestRunnerProgramsToRecur(gameState, installCards, new RankedInstallFlags {PriorityOnly = allowNull == Null.Include});
			// Takes the top-ranked entry, which may be an install or a pass-priority entry, and
			// returns it only if it is an install.
			var passPriorityOrInstallAction = GetBestRunnerInstallsAndOrPassPriority(gameState, installActions, recurCards).FirstOrDefault();
			if (passPriorityOrInstallAction != null &&
			    passPriorityOrInstallAction.Type == PlayerActionType.InstallRunner)
			{
				return passPriorityOrInstallAction;
			}
			// With Null.Exclude, a ranking led by passing priority, or an empty ranking, yields
			// null.
			if (allowNull == Null.Exclude)
			{
				return null;
			}

			// With Null.Include the first install action is the fallback, so once any install
			// exists the result is never null.
			return installActions[0];
		}

		/// <summary>
		/// Builds one InstallRunner proposal per distinct program title in the heap, using the
		/// first heap card with that title. Two copies of one program therefore give a single
		/// proposal. Each proposal goes through LegalActions.ProcessProposedAction for the runner,
		/// and the results are flattened into one list, which is empty when the heap has no
		/// programs or none produce a legal action.
		/// </summary>
		internal static List<AvailableActionModel> AllAvailableActions(CGameState gameState)
		{
			return gameState.Heap
			                .Where(c => c.Info.Type == CardType.Program)
			                .Select(c => c.Info.Title)
			                .Distinct()
			                .ToList()
			                .Select(title => new AvailableAction
			                {
				                Type = PlayerActionType.InstallRunner,
				                Card1 = gameState.Heap.First(c => c.Info.Title == title)
			                })
			                .SelectMany(proposedAction =>
				                LegalActions.ProcessProposedAction(PlayerSide.Runner, proposedAction, gameState))
			                .ToList();
		}
   }
}
