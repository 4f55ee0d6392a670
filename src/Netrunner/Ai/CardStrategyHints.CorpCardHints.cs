/*
 * Supplies the corporation AI's card-specific hints: predicates that say when a card's action
 * applies, defence values, and choices of cards, servers or options for abilities. Several hints
 * share helpers: GetRPs filters Archives for cards worth installing again, and
 * GetAnalyticsSubroutineResolverPerfectRecallChoice scores HQ titles by how many copies the runner
 * might access on a server. Run-time choices first ask GetBestCorpResponseUntilEndOfRunOrNull for
 * a searched answer and fall back to fixed rules when AreNewTreesAllowed is false.
 * RPInstallHintCondition simulates on a copied session, so the live game is not advanced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;

namespace Netrunner.Ai
{
  public partial class CardStrategyHints
  {
    /// <summary>
    /// Tells whether the proposed action opens up an install from Archives that beats the old best
    /// priority. The action is applied to a session copy, and if the next request is again an
    /// action choice, installs of recoverable cards are ranked. Returns false when the copy rejects
    /// the action, the next request is of another kind, or no ranked install outranks the old one.
    /// </summary>
    private bool RPInstallHintCondition( ActionReplacementHintData data )
    {
      List<int> rpIds = GetRPs( data.GameState ).Select( c => c.InstanceID ).ToList();
      // SubmitResponse advances the session it is called on, so the copy keeps the real game from
      // committing the action.
      GameSession clone = data.GameState.HACK_GetGameSession().CreateCopy();
      AvailableActionsResponse response = new AvailableActionsResponse { ChosenAction = data.NewActionModel };
      if ( !clone.GetCurrentRequest().IsSatisfiedBy( response, clone ) ) return false;
      clone.SubmitResponse( response, true );
      if ( clone.GetCurrentRequest() is AvailableActionsRequest aaReq )
      {
        // Only installs of recoverable cards are ranked. The wasteful-install check uses every
        // install action available after the simulated step.
        List<LabelledAction> rankedActions = GetRankedCorpInstallOptions( clone.GameState, aaReq.Actions.Where( aam =>
          rpIds.Contains( aam.Card1Id ) && IsBasicWastefulInstallCheckPassed( clone.GameState, clone.GameState.GetInstanceFromId( aam.Card1Id ),
            aaReq.Actions.Where( raa => raa.Type == PlayerActionType.InstallCorp ).ToList(), aam ) ).ToList(),
          new RankedInstallFlags() );
        // A label with a lower integer value than data.OldBestPriority counts as better here.
        if ( rankedActions.Count > 0 && (int)rankedActions.First().Label < (int)data.OldBestPriority ) return true;
      }
      return false;
    }

    /// <summary>
    /// Ranks installs of recoverable Archives cards that pass the wasteful-install check and
    /// returns the best one. If none remain, it returns the first available action, so
    /// AvailableActionModels must not be empty.
    /// </summary>
    private AvailableActionModel RPInstallHint( AvailableActionsHintData data )
    {
      List<int> rpIds = GetRPs( data.GameState ).Select( c => c.InstanceID ).ToList();
      List<AvailableActionModel> actionModels = data.AvailableActionModels.Where( aam =>
        rpIds.Contains( aam.Card1Id ) && IsBasicWastefulInstallCheckPassed( data.GameState, data.GameState.GetInstanceFromId( aam.Card1Id ), data.AvailableActionModels, aam ) ).ToList();
      return GetRankedCorpInstallOptions( data.GameState, actionModels, new RankedInstallFlags() ).FirstOrDefault()?.Action ?? data.AvailableActionModels.First();
    }

    /// <summary>
    /// Agendas are always kept. ICE is dropped whenever HQ holds any ICE. Other cards are kept only
    /// when no card of the same title is in hand or already picked, so two discarded copies of one
    /// asset yield one entry. A card the runner knows about is kept only if it is not ICE and has
    /// neither the Hostile nor the Ambush subtype.
    /// </summary>
    private List<CardInstance> GetRPs( CGameState gameState, List<CardInstance> sourceList = null )
    {
      if ( sourceList == null )
      {
        List<CardType> legalTypes = new List<CardType> { CardType.Asset, CardType.ICE, CardType.Agenda };
        // By default the source is the Archives discard, limited to assets, ICE and agendas. A
        // supplied list skips this type filter.
        sourceList = gameState.Archives.Discard.Where( c => legalTypes.Contains( c.Info.Type ) ).ToList();
      }
      List<CardInstance> rpsInGame = new List<CardInstance>();
      bool hasIceInHand = gameState.HQ.Hand.Any( c => c.Info.Type == CardType.ICE );
      List<Subtype> excludedRezzedIceSubtypes = new List<Subtype> { Subtype.Hostile, Subtype.Ambush };
      foreach ( CardInstance card in sourceList )
      {
        if ( card.Info.Type == CardType.Agenda ) rpsInGame.Add( card );
        else if ( !( card.Info.Type == CardType.ICE && hasIceInHand ) )
        {
          // Cards picked earlier block later cards with the same title, so the order of sourceList
          // decides which copy survives.
          if ( gameState.HQ.Hand.Concat( rpsInGame ).Select( c => c.Info.Title ).None( t => t == card.Info.Title ) )
          {
            if ( !IsCardKnownToRunner( card ) || ( card.Info.Type != CardType.ICE && !card.GetFinalSubtypes().Intersect( excludedRezzedIceSubtypes ).Any() ) )
            {
              rpsInGame.Add( card );
            }
          }
        }
      }
      return rpsInGame;
    }

    /// <summary>
    /// Returns the inactive value only when the card is rezzed and installed and either has no
    /// power counters or has no title worth choosing for this server. An unrezzed or uninstalled
    /// card always gets the active value.
    /// </summary>
    private double AnalyticsSubroutineResolverPerfectRecallHint( CardSpecificServerHintData data )
    {
      if ( !( data.ThisCard.PowerCounters > 0 && GetAnalyticsSubroutineResolverPerfectRecallChoice( data.GameState, data.Server ) != null ) && data.ThisCard.IsRezzed && data.ThisCard.IsInstalled() )
      {
        return CorpStrategyParameters.PerfectRecallInactiveDefenceValue;
      }
      return CorpStrategyParameters.PerfectRecallActiveDefenceValue;
    }

    private bool AnalyticsSubroutineResolverPerfectRecallHintCondition( AvailableActionsActionSpecificForPurposesHintData data )
    {
      return IsScoringServer( data.GameState, data.AvailableAction.Server );
    }

    private bool AnalyticsSubroutineResolverPerfectRecallHintCondition1( AvailableActionsActionSpecificForPurposesHintData data )
    {
      // True while a run approaches some server and a title in HQ is worth choosing for the
      // current server.
      return IsApproachingAnyServer( data.GameState ) && GetAnalyticsSubroutineResolverPerfectRecallChoice( data.GameState, data.GameState.CurrentServer ) != null;
    }

    private bool AnalyticsSubroutineResolverPerfectRecallHintCondition2( AvailableActionsActionSpecificForPurposesHintData data )
    {
      return IsApproachingAnyServer( data.GameState ) && GetAnalyticsSubroutineResolverPerfectRecallChoice( data.GameState, data.GameState.CurrentServer ) != null;
    }

    private CardInstance AnalyticsSubroutineResolverPerfectRecallHint( CardChoiceForAbilityHintData data )
    {
      // The choice is recomputed for each offered card. A null choice matches no title, so the
      // first offered card is used, which requires CardInstances to be non-empty.
      return data.CardInstances.FirstOrDefault( c => c.Info.Title == GetAnalyticsSubroutineResolverPerfectRecallChoice( data.GameState, data.GameState.CurrentServer ) ) ?? data.CardInstances.First();
    }

    /// <summary>
    /// Each non-Ambush title in HQ gets the expected number of its copies the runner could access
    /// on this server. Root cards add 1 each, discarded agendas in Archives add 1 each, each copy
    /// in HQ adds its access chance, and each R&amp;D top card adds its title probability. Titles
    /// above the threshold are sorted by score, with installed cards first on ties. The first
    /// agenda is preferred, then an installed high-value target, then, only if Perfect Recall is in
    /// the root, the lowest trash cost.
    /// </summary>
    private string GetAnalyticsSubroutineResolverPerfectRecallChoice( CGameState gameState, Server server )
    {
      List<CardInstance> relevantNonAmbushInHand = gameState.HQ.Hand.Where( c => !c.GetFinalSubtypes().Contains( Subtype.Ambush ) ).ToList();
      // With no non-Ambush cards in hand there is nothing to name.
      if ( relevantNonAmbushInHand.Count == 0 ) return null;
      List<string> cc = relevantNonAmbushInHand.Select( c => c.Info.Title ).Distinct().ToList();
      Dictionary<string, float> titleProbabilities = new Dictionary<string, float>();
      foreach ( string title in cc )
      {
        titleProbabilities[title] = 0f;
      }
      Dictionary<string, CardInstance> cardReps = new Dictionary<string, CardInstance>();
      foreach ( CardInstance rootCard in server.Root )
      {
        if ( titleProbabilities.ContainsKey( rootCard.Info.Title ) )
        {
          titleProbabilities[rootCard.Info.Title] += 1;
          if ( !cardReps.ContainsKey( rootCard.Info.Title ) ) cardReps[rootCard.Info.Title] = rootCard;
        }
      }
      if ( server is Archives archives )
      {
        foreach ( CardInstance discardedAgenda in archives.Discard.Where( c => c.Info.Type == CardType.Agenda && titleProbabilities.ContainsKey( c.Info.Title ) ) )
        {
          titleProbabilities[discardedAgenda.Info.Title] += 1;
          if ( !cardReps.ContainsKey( discardedAgenda.Info.Title ) ) cardReps[discardedAgenda.Info.Title] = discardedAgenda;
        }
      }
      else if ( server is HQ hq && hq.Hand.Count > 0 )
      {
        // Each hand card has the same chance to be accessed. For example, an access limit of 2
        // over 5 cards gives 0.4, so a title with two copies in hand scores 0.8. The Count > 0
        // check keeps the divisor nonzero.
        float probability = (float)gameState.CalculateHQorRnDNonRootAccessLimit( hq ) / hq.Hand.Count;
        foreach ( CardInstance aChoiceCard in relevantNonAmbushInHand )
        {
          titleProbabilities[aChoiceCard.Info.Title] += probability;
          if ( !cardReps.ContainsKey( aChoiceCard.Info.Title ) ) cardReps[aChoiceCard.Info.Title] = aChoiceCard;
        }
      }
      else if ( server is RnD rnd )
      {
        int accessNum = gameState.CalculateHQorRnDNonRootAccessLimit( rnd );
        foreach ( CardInstance rndTopCard in gameState.RnDTop( accessNum ) )
        {
          // Every candidate title receives this top card's probability of carrying it, even if its
          // real title differs.
          foreach ( string title in titleProbabilities.Keys.ToList() )
          {
            titleProbabilities[title] += mCorpAiKnowledgeStream.GetProbabilityCardHasTitle( rndTopCard, title );
          }
          // cardReps is keyed by the top card's real title, so a title survives the later filter
          // only if some top card actually has it.
          if ( !cardReps.ContainsKey( rndTopCard.Info.Title ) ) cardReps[rndTopCard.Info.Title] = rndTopCard;
        }
      }
      foreach ( string title in titleProbabilities.Keys.ToList() )
      {
        // Dropping titles that have no representative card keeps the later cardReps lookups from
        // failing.
        if ( !cardReps.ContainsKey( title ) ) titleProbabilities.Remove( title );
      }
      List<string> orderedTitles = titleProbabilities.Keys.Where( title => titleProbabilities[title] > CorpStrategyParameters.PerfectRecallProbabilityThreshold ).OrderByDescending( title => titleProbabilities[title] ).ThenBy( title => cardReps[title].IsInstalled() ? 0 : 1 ).ToList();
      string topAgenda = orderedTitles.FirstOrDefault( title => cardReps[title].Info.Type == CardType.Agenda );
      if ( topAgenda != null ) return topAgenda;
      string topRezzedBreakerMU = orderedTitles.FirstOrDefault( title => cardReps[title].IsInstalled() && IsHighValueTarget( gameState, cardReps[title] ) );
      if ( topRezzedBreakerMU != null ) return topRezzedBreakerMU;
      if ( server.Root.None( c => c.Info.Title == "Perfect Recall" ) ) return null;
      // Cards without a trash cost sort last by using int.MaxValue.
      return orderedTitles.OrderBy( title => cardReps[title].Info.TrashCost.HasValue ? (int?)cardReps[title].Info.TrashCost.Value : int.MaxValue ).FirstOrDefault();
    }

    /// <summary>
    /// Without tree search, any approach qualifies. Otherwise the search may only pass or activate
    /// this card. The result is true only when the chosen activation's card matches this action's
    /// card.
    /// </summary>
    private bool AnalyticsSubroutineResolverPerfectRecallHintCondition3( AvailableActionsActionSpecificForPurposesHintData data )
    {
      if ( !IsApproachingAnyServer( data.GameState ) ) return false;
      if ( !AreNewTreesAllowed ) return true;
      DecisionResponse response = GetBestCorpResponseUntilEndOfRunOrNull( data.GameState, data.AvailableActionModels.Where( aam => aam.Type == PlayerActionType.PassPriority || ( aam.Type == PlayerActionType.Activate && aam.Card1Id == data.ThisCard.InstanceID ) ).ToList() );
      if ( response != null && response is AvailableActionsResponse aaResp && aaResp.ChosenAction.Type == PlayerActionType.Activate ) return aaResp.ChosenAction.Card1Id == data.AvailableActionModel.Card1Id;
      return false;
    }

    private List<CardInstance> AnalyticsSubroutineResolverPerfectRecallHint2( CardChoiceForAbilityHintData data )
    {
      // A searched card choice wins. Without tree search, cards are excluded if they reached their
      // zone this run through an effect sourced from a card titled Lotus Haze. Otherwise only the
      // first offered card is chosen.
      DecisionResponse response = GetBestCorpResponseUntilEndOfRunOrNull( data.GameState );
      if ( response != null && response is ChooseCardsResponse cr ) return data.GameState.GetInstanceListFromIds( cr.ChosenCards );
      if ( !AreNewTreesAllowed ) return data.CardInstances.Where( c => !data.GameState.RunHistory.Any<CardMovedRecord>( cmr => cmr.SourceEffect?.AbilitySource?.Data?.SourceCard?.Info.Title == "Lotus Haze" && cmr.NewCardInZone == c ) ).ToList();
      return new List<CardInstance> { data.CardInstances[0] };
    }

    /// <summary>
    /// A searched server is used only if it is among the offered servers. Without tree search, the
    /// corporation takes the current server or returns null. The runner prefers the current server,
    /// then HQ, then R&amp;D. Every other case takes the first offered server.
    /// </summary>
    private List<Server> BestServerChoiceForAbility( ServerChoiceForAbilityHintData data )
    {
      DecisionResponse response = GetBestCorpResponseUntilEndOfRunOrNull( data.GameState );
      if ( response != null && response is SelectServerResponse ssr && data.Servers.Any( s => s.InstanceID == ssr.Choice ) ) return new List<Server> { data.Servers.First( s => s.InstanceID == ssr.Choice ) };
      if ( !AreNewTreesAllowed )
      {
        if ( mPlayerSide == PlayerSide.Corporation ) return data.Servers.Any( s => s.InstanceID == data.GameState.CurrentServer?.InstanceID ) ? new List<Server> { data.Servers.First( s => s.InstanceID == data.GameState.CurrentServer?.InstanceID ) } : null;
        if ( mPlayerSide == PlayerSide.Runner )
        {
          if ( data.Servers.Any( s => s.InstanceID == data.GameState.CurrentServer?.InstanceID ) ) return new List<Server> { data.Servers.First( s => s.InstanceID == data.GameState.CurrentServer?.InstanceID ) };
          if ( data.Servers.Any( s => s.InstanceID == data.GameState.HQ.InstanceID ) ) return new List<Server> { data.Servers.First( s => s.InstanceID == data.GameState.HQ.InstanceID ) };
          if ( data.Servers.Any( s => s.InstanceID == data.GameState.RnD.InstanceID ) ) return new List<Server> { data.Servers.First( s => s.InstanceID == data.GameState.RnD.InstanceID ) };
        }
      }
      return new List<Server> { data.Servers[0] };
    }

    private bool AnalyticsSubroutineResolverPerfectRecallHintCondition4( CardSpecificHintData data )
    {
      return IsCardKnownToRunner( data.ThisCard );
    }

    private int RnDTopOrBottomChoice( SimpleChoiceForAbilityHintData data )
    {
      // Returns 0 when the top R&D card should go to the bottom and 1 otherwise. This reads R&D's
      // top card, so R&D must not be empty.
      return GetWhetherRndTopOrBottom( data.GameState, data.GameState.RnDTop( 1 )[0] ) == TopOrBottom.Bottom ? 0 : 1;
    }

    /// <summary>
    /// Walks the server's ICE list from its last entry back toward the ezaM card and returns the
    /// first card past it whose title is not ezaM. Returns null for a null card, or when only ezaM
    /// copies lie past it.
    /// </summary>
    internal static CardInstance GetMurderOneTarget( CGameState gameState, CardInstance ezamCard )
    {
      if ( ezamCard == null ) return null;
      Server ezamServer = gameState.GetServerByCardInstance( ezamCard );
      int ezamIndex = ezamServer.Ice.IndexOf( ezamCard );
      for ( int i = ezamServer.Ice.Count - 1; i > ezamIndex; i-- )
      {
        if ( ezamServer.Ice[i].Info.Title != "ezaM" ) return ezamServer.Ice[i];
      }
      return null;
    }

    private double KnowledgeSeekerProtectionHint( CardSpecificDoubleHintData data )
    {
      // No reduction when rezzed ICE without a Trojan host lies past this card. Otherwise the
      // protection value is reduced.
      return IceIsBetween( data.GameState, data.ThisCard ) ? 0.0f : -CorpStrategyParameters.KnowledgeSeekerProtectionReduction;
    }

    private List<CardInstance> KnowledgeSeekerRnDOrderHint( CardChoiceForAbilityHintData data )
    {
      return GetBestRnDTopCardsOrder( data.GameState, data.CardInstances, false );
    }

    /// <summary>
    /// For ICE list [A, B, C] and thisCard B, only C is checked. If the card is not in the list,
    /// IndexOf gives -1 and the whole list is checked.
    /// </summary>
    internal static bool IceIsBetween( CGameState gameState, CardInstance thisCard )
    {
      Server thisCardServer = gameState.GetServerByCardInstance( thisCard );
      if ( thisCardServer == null ) return false;
      int myIndex = thisCardServer.Ice.IndexOf( thisCard );
      return thisCardServer.Ice.Skip( myIndex + 1 ).Any( c => c.IsRezzed && c.HostChildren.None( hc => hc.GetFinalSubtypes().Contains( Subtype.Trojan ) ) );
    }

    private bool PermaCard( AvailableActionsActionSpecificForPurposesHintData data )
    {
      // Applies only when R&D holds more than four cards and the corporation does not know the top
      // card.
      return data.GameState.RnD.Deck.Count > 4 && !IsCardKnownToCorp( data.GameState.RnDTop( 1 )[0] );
    }

    private bool PermaCard2( ActionReplacementHintData data )
    {
      return data.GameState.RnD.Deck.Count > 4 && !IsCardKnownToCorp( data.GameState.RnDTop( 1 )[0] );
    }

    private CardInstance PermaCard3( CardChoiceForAbilityHintData data )
    {
      List<List<List<CardInstance>>> targetGroups = data.AbilityInvocationData?.TargetGroups;
      // When there is no first target group with at least one card, the hint picks a card to
      // trash. Otherwise it picks the card to move from R&D to HQ.
      if ( targetGroups == null || targetGroups.Count == 0 || targetGroups[0].Count == 0 || targetGroups[0][0] == null || targetGroups[0][0].Count == 0 )
      {
        return GetBestTrashChoice( data.GameState, data.CardInstances, PlayerSide.Corporation );
      }
      return GetBestCardToMoveFromRnDToHQ( data.GameState, data.CardInstances, false );
    }

    private List<CardInstance> PermaCard4( CardChoiceForAbilityHintData data )
    {
      return GetBestRnDTopCardsOrder( data.GameState, data.CardInstances, false );
    }

    private bool TagPunishmentRezCondition( AvailableActionsActionSpecificForPurposesHintData data )
    {
      // Only for the tag-punishment purpose. Rez actions that ignore all costs are built for every
      // unrezzed ICE not under ProhibitRezState, so credits don't limit the answer. The result is
      // true if any of them would be chosen.
      if ( !data.ForPurposes.Contains( For.TagPunishment ) ) return false;
      List<AvailableActionModel> models = new List<AvailableActionModel>();
      foreach ( CardInstance unrezzedIce in data.GameState.GetUnrezzedIce().Where( i => !i.StateEffects.Any( se => se is ProhibitRezState ) ) )
      {
        models.Add( new AvailableActionModel { Type = PlayerActionType.Rez, Card1Id = unrezzedIce.InstanceID, IgnoreAllCosts = true } );
      }
      PredictedActionsHintData pahd = new PredictedActionsHintData( data.GameState, models, new HashSet<For>() );
      return GetBestICEToRez( pahd ) != null;
    }

    private bool MostProtectedCentralServerCondition( AvailableActionsActionSpecificForPurposesHintData data )
    {
      return data.AvailableAction.Server == GetMostProtectedCentralServer( data.GameState );
    }

    private double TheRedRoomAbilityValue( CardSpecificServerHintData data )
    {
      return CorpStrategyParameters.TheRedRoomAbilityUseValue;
    }

    private bool ApproachingCriticalServerCondition( AvailableActionsActionSpecificForPurposesHintData data )
    {
      return IsApproachingAnyCriticalServer( data.GameState, false );
    }

    private PlayerActionType OpsToHQChoice( CardSpecificAvailableActionsHintData data )
    {
      // Only R&D cards with the BlackOps, GrayOps or Liability subtype are offered. Passing
      // priority declines the trigger when none of them is worth moving to HQ, and SelectTrigger
      // uses it otherwise.
      if ( GetBestNonAgendaCardToMoveToHQOrNull( data.GameState, data.GameState.RnD.Deck.Where( c => c.GetFinalSubtypes().Any( st =>
      {
        switch ( st )
        {
          case Subtype.BlackOps:
          case Subtype.GrayOps:
          case Subtype.Liability: return true;
          default: return false;
        }
      } ) ).ToList(), true ) == null )
      {
        return PlayerActionType.PassPriority;
      }
      else
      {
        return PlayerActionType.SelectTrigger;
      }
    }
  }
}
