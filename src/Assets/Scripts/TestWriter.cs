/*
 * Records each decision response given to a game session and turns it into lines of C# test
 * script, calls on a `test` object, stored in order in Entries. Submit is the entry point: it
 * reads the session's wait state and current request, writes turn and click banner lines when a
 * new turn or click starts, then writes one or more script lines based on the response type. Cards
 * and servers are written either as quoted titles or as locator expressions that index into game
 * state collections, and a locator is used when a title alone would be ambiguous. mComment holds
 * an annotation that Emit appends to script lines, and mIsWishing links a Wish action to the
 * card-name response that follows it. Submit reads the live request and indices, so it relies on
 * being called while the answered request is still the session's current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

public class TestWriter {
  GameSession mGameSession;
  /// <summary>
  /// Set when a Wish action is submitted and cleared when the next SelectCardNameResponse writes
  /// the Wish line. A Wish action emits nothing until that response arrives.
  /// </summary>
  bool mIsWishing;
  /// <summary>
  /// Reset at the start of every Submit and filled in by some branches. Emit appends it only to
  /// lines that begin with "test.", so banner and blank lines never carry it.
  /// </summary>
  string mComment = "";
  /// <summary>
  /// The generated script in order, including the blank spacing lines, banner comments and plain
  /// text lines written for unhandled cases.
  /// </summary>
  public List<string> Entries = new List<string>();
  
  public TestWriter( GameSession gameSession ) {
    mGameSession = gameSession;
  }
  /// <summary>
  /// Gives the 1-based number of the click the active player is about to take: clicks spent plus
  /// clicks lost, plus one. For example, a Corp with 2 clicks spent and 1 lost is on click 4.
  /// </summary>
  int GetClickNumber() {
    return 1 + ( mGameSession.TimingEngine.GetActivePlayer() == PlayerSide.Corporation ? (mGameSession.GameState.CorpClicksSpent + mGameSession.GameState.CorpClicksLost ) : ( mGameSession.GameState.RunnerClicksSpent + mGameSession.GameState.RunnerClicksLost ) );
  }
  
  /// <summary>
  /// Labels a paid ability window by the last completed click, which is GetClickNumber minus one.
  /// After two clicks this reads "Click 2 PAW", and before any click it reads "Pre-clicks PAW".
  /// Turn states outside the two action-phase windows fall back to the enum name.
  /// </summary>
  string GetPawString() {
    if( mGameSession.GameState.TurnState == TurnState.RunnerActionPhaseTimingWindow || mGameSession.GameState.TurnState == TurnState.CorpActionPhaseTimingWindow ) {
      int click = GetClickNumber() - 1;
      if( click > 0 ) {
        return string.Format("Click {0} PAW", click );
      }
      else {
        return "Pre-clicks PAW";
      }
    }
    return mGameSession.GameState.TurnState.ToString();
  }
  
  /// <summary>
  /// Remote servers are located by their position in RemoteServers, and the three central servers
  /// by fixed properties. Any other server type throws rather than producing text.
  /// </summary>
  string GetServerLocatorString( Server server ) {
    RemoteServer rs = server as RemoteServer;
    if(rs != null) {
      return string.Format( "test.GameState.RemoteServers[{0}]",
        mGameSession.GameState.RemoteServers.IndexOf( rs ) );
    }
    if( server is HQ ) {
      return "test.GameState.HQ";
    }
    if( server is RnD ) {
      return "test.GameState.RnD";
    }
    if( server is Archives ) {
      return "test.GameState.Archives";
    }
    throw new Exception( string.Format( "Could not locate server: {0}", server ) );
  }
  
  /// <summary>
  /// Builds an expression that reaches the card inside the test's game state. A hosted card is
  /// located through its host's locator plus its index in HostChildren, recursively, for example
  /// "test.GameState.Rig[1].HostChildren[0]". A card that is not hosted is found by its zone's
  /// list.
  /// </summary>
  string GetCardLocatorString( CardInstance card ) {
    if( card.HostParent != null ) {
      return string.Format( "{0}.HostChildren[{1}]", GetCardLocatorString( card.HostParent ), card.HostParent.HostChildren.IndexOf( card ) );
    }
    switch( card.Zone ) {
      case CardInstanceZoneType.Rig:
        return string.Format( "test.GameState.Rig[{0}]", mGameSession.GameState.Rig.IndexOf( card ) );
      case CardInstanceZoneType.HQ:
        return string.Format( "test.GameState.HQ.Hand[{0}]", mGameSession.GameState.HQ.Hand.IndexOf( card ) );
      case CardInstanceZoneType.RnD:
        return string.Format( "test.GameState.RnD.Deck[{0}]", mGameSession.GameState.RnD.Deck.IndexOf( card ) );
      case CardInstanceZoneType.Archives:
        return string.Format( "test.GameState.Archives.Discard[{0}]", mGameSession.GameState.Archives.Discard.IndexOf( card ) );
      case CardInstanceZoneType.Stack:
        return string.Format( "test.GameState.Stack[{0}]", mGameSession.GameState.Stack.IndexOf( card ) );
      case CardInstanceZoneType.Grip:
        // The index comes from the list returned by GetGripForRevealOrTrash, and it is written
        // against test.GameState.Grip.
        return string.Format( "test.GameState.Grip[{0}]", mGameSession.GameState.GetGripForRevealOrTrash().IndexOf( card ) );
      case CardInstanceZoneType.Heap:
        return string.Format( "test.GameState.Heap[{0}]", mGameSession.GameState.Heap.IndexOf( card ) );
      case CardInstanceZoneType.CorpId:
        return "test.GameState.CorpId";
      case CardInstanceZoneType.RunnerId:
        return "test.GameState.RunnerId";
      case CardInstanceZoneType.RunnerScorePile:
        return string.Format( "test.GameState.RunnerScorePile[{0}]", mGameSession.GameState.RunnerScorePile.IndexOf( card ) );
      case CardInstanceZoneType.CorpScorePile:
        return string.Format( "test.GameState.CorpScorePile[{0}]", mGameSession.GameState.CorpScorePile.IndexOf( card ) );
      case CardInstanceZoneType.SetAside:
        return string.Format( "test.GameState.SetAside[{0}]", mGameSession.GameState.SetAside.IndexOf( card ) );
      case CardInstanceZoneType.CorpExile:
        return string.Format( "test.GameState.CorpExile[{0}]", mGameSession.GameState.CorpExile.IndexOf( card ) );
      case CardInstanceZoneType.RunnerExile:
        return string.Format( "test.GameState.RunnerExile[{0}]", mGameSession.GameState.RunnerExile.IndexOf( card ) );
      case CardInstanceZoneType.CorpInstalled:
        // Installed Corp cards are found through their server's locator. ICE is indexed within the
        // server's Ice list and every other card within its Root list.
        if( card.Info.Type == CardType.ICE ) {
          return string.Format( "{0}.Ice[{1}]", GetServerLocatorString( card.Server ), card.Server.Ice.IndexOf( card ) );
        }
        else {
          return string.Format( "{0}.Root[{1}]", GetServerLocatorString( card.Server ), card.Server.Root.IndexOf( card ) );
        }
      case CardInstanceZoneType.EventOpPlayZone:
        // The play zone has no list of its own, so the emitted expression repeats the same query
        // over AllCardInstances that computes the index here. Both sides filter in the same order,
        // so the index matches the same card.
        return string.Format( "test.GameState.AllCardInstances.Where( c => c.Zone == CardInstanceZoneType.EventOpPlayZone ).ToList()[{0}]",
          mGameSession.GameState.AllCardInstances.Where( c => c.Zone == CardInstanceZoneType.EventOpPlayZone ).ToList().IndexOf( card ) );
    }
    // Zones not listed above produce a plain text line rather than an exception, so generation
    // continues.
    return string.Format( "Unimplemented locator for zone {0}", card.Zone );
  }
  
  /// <summary>
  /// Writes a card as its quoted title when no other card in allCards shares that title, and
  /// otherwise as a locator. Copies are told apart by InstanceID, so the card's own entry in
  /// allCards never counts as a duplicate. A null card becomes the literal "null".
  /// </summary>
  public string GetQuotedNameOrLocatorString( CardInstance card, List<CardInstance> allCards ) {
    if( card == null ) {
      return "null";
    }
    
    if( allCards.Any( c => c.Info.Title == card.Info.Title && (c.InstanceID != card.InstanceID) ) ) {
      return GetCardLocatorString( card );
    }
    else {
      return "\"" + card.Info.Title + "\"";
    }
  }

  /// <summary>
  /// Translates one response into script lines. Automatic responses are dropped except
  /// ChooseNextAccessResponse, which is written with an "(automatic)" comment. Each response type
  /// is handled by its own block, which returns after writing its lines.
  /// </summary>
  public void Submit( Netrunner.Protocol.DecisionResponse response, bool isAutomatic ) {
    mComment = "";
    if( isAutomatic ) {
      if( response is Netrunner.Protocol.ChooseNextAccessResponse ) {
        mComment = "(automatic)";
      }
      else {
        // don't output any other auto-decisions
        return;
      }
    }
    
    // Click number, event playing, and pass phases
    WaitState waitState = mGameSession.TimingEngine.GetWaitState();
    
    // A new turn is detected when the player whose turn it is waits in their pre-turn-begins
    // timing window. The banner shows the turn number and is written before the decision's own
    // line.
    if( waitState.Reason == WaitReason.TimingWindow && mGameSession.TimingEngine.GetTurnState() == TurnState.RunnerPreTurnBeginsWindow && waitState.Player == PlayerSide.Runner ) {
        // new runner turn
        Emit( "" );
        Emit( "" );
        Emit( string.Format( "// ========== RUNNER TURN ({0}) ==========", mGameSession.GameState.TurnNumber ) );
        Emit( "" );
      }
    if( waitState.Reason == WaitReason.TimingWindow && mGameSession.TimingEngine.GetTurnState() == TurnState.CorpPreTurnBeginsWindow && waitState.Player == PlayerSide.Corporation ) {
      // new corp turn
      Emit( "" );
      Emit( "" );
      Emit( string.Format( "// =========== CORP TURN ({0}) ===========", mGameSession.GameState.TurnNumber ) );
      Emit( "" );
    }
    // A Click wait means this response starts a new click, so a click header comes first.
    // GetClickNumber reads spent plus lost clicks before this click is counted.
    if( waitState.Reason == WaitReason.Click ) {
      // new click
      int clickNumber = GetClickNumber();
      Emit( "" );
      Emit( string.Format( "// --- CLICK {0} ---", clickNumber ) );
    }
    // Each response branch casts this request to its matching request type in order to read the
    // options that were offered.
    DecisionRequest request = mGameSession.GetCurrentRequest();
    // Becomes the test.Corp or test.Runner prefix of every emitted call.
    string whoDecidedString = request.DecidingPlayer == PlayerSide.Corporation ? "Corp" : "Runner";
    
    // AvailableActionsResponses could be either clicks, credit, or console actions
    Netrunner.Protocol.AvailableActionsResponse aaResponse = response as Netrunner.Protocol.AvailableActionsResponse;
    if ( aaResponse != null ) {
      Netrunner.Protocol.AvailableActionsRequest availableActionsRequest = request as Netrunner.Protocol.AvailableActionsRequest;
      // Depending on the action type, card1 and server1 can be null. card1Title falls back to an
      // empty string when card1 is null.
      CardInstance card1 = mGameSession.GameState.GetInstanceFromId( aaResponse.ChosenAction.Card1Id );
      Server server1 = mGameSession.GameState.GetServerByID( aaResponse.ChosenAction.ServerId );
      bool faceUp = aaResponse.ChosenAction.FaceUp;
      string card1Title = card1?.Info?.Title ?? "";
      // Stays -1 unless server1 is one of the remote servers, because the `as` cast yields null
      // for central servers and for no server at all.
      int server1Index = mGameSession.GameState.RemoteServers.IndexOf(server1 as RemoteServer);
      switch( aaResponse.ChosenAction.Type ) {
        case PlayerActionType.ClickToDraw:
          Emit("test." + whoDecidedString + ".Draw();");
          break;
        case PlayerActionType.ClickForCredit:
          Emit("test." + whoDecidedString + ".Credit();");
          break;
        case PlayerActionType.Advance:
          // The server is taken from the card's position. If it matches none of the four server
          // kinds, the method name keeps the "_FAIL" suffix.
          Server advanceServer = mGameSession.GameState.GetServerByCardInstance( card1 );
          int advanceServerIndex = mGameSession.GameState.RemoteServers.IndexOf(advanceServer as RemoteServer);
          string advanceServerType = "_FAIL";
          if( advanceServer is HQ ) {
            advanceServerType = "HQ";
          }
          if( advanceServer is RnD ) {
            advanceServerType = "RnD";
          }
          if( advanceServer is Archives ) {
            advanceServerType = "Archives";
          }
          if( advanceServer is RemoteServer ) {
            advanceServerType = "Remote";
          }
          
          // For remote servers both the server index and the position are written; for central
          // servers only the position is written. For example, the third ICE on remote server 1
          // gives AdvanceRemoteIce(1,2).
          if( card1.Info.Type == CardType.ICE ) {
            int advanceIceIndex = advanceServer.Ice.IndexOf( card1 );
            if( advanceServer is RemoteServer ) {
              Emit( string.Format("test.{0}.Advance{1}Ice({2},{3});", whoDecidedString, advanceServerType, advanceServerIndex, advanceIceIndex ) );
            }
            else {
              Emit( string.Format("test.{0}.Advance{1}Ice({2});", whoDecidedString, advanceServerType, advanceIceIndex ) );
            }
          }
          else {
            RemoteServer advanceRemoteServer = advanceServer as RemoteServer;
            if( advanceRemoteServer != null ) {
              int advanceRootIndex = advanceRemoteServer.Root.IndexOf( card1 );
              Emit( string.Format("test.{0}.Advance{1}Card({2},{3});", whoDecidedString, advanceServerType, advanceServerIndex, advanceRootIndex ) );
            }
            else {
              // Any server that is not remote is treated as a CentralServer so that its Root list
              // can be read.
              int advanceRootIndex = (advanceServer as CentralServer).Root.IndexOf( card1 );
              Emit( string.Format("test.{0}.Advance{1}Root({2});", whoDecidedString, advanceServerType, advanceRootIndex ) );
            }
          }
          break;
        case PlayerActionType.Purge:
          Emit("test.Corp.Purge();");
          break;
        case PlayerActionType.TagTrash: {
          // The candidate cards are every card offered a TagTrash action. The target is quoted by
          // title unless another offered resource shares that title.
          List<CardInstance> cards = mGameSession.GameState.GetInstanceListFromIds( availableActionsRequest
            .Actions.Where( (Netrunner.Protocol.AvailableActionModel aa) => {
              return aa.Type == PlayerActionType.TagTrash;
            })
          .Select(
            aa => aa.Card1Id ) );
        Emit("test.Corp.ClickToTrashResource( " +  GetQuotedNameOrLocatorString( card1, cards ) + " );");
          break;
        }
        case PlayerActionType.PlayEventOrOp:
        case PlayerActionType.InstallRunner:
          // we might be installing on another card
        CardInstance card2 = mGameSession.GameState.GetInstanceFromId( aaResponse.ChosenAction.Card2Id );
        // The possible targets are the Card2Ids of actions with the same type and the same card1.
        // A Card2Id of -1 marks an action with no target and is excluded.
        List<CardInstance> targetChoices = mGameSession.GameState.GetInstanceListFromIds( availableActionsRequest
              .Actions.Where( (Netrunner.Protocol.AvailableActionModel aa) => {
          return aa.Type == aaResponse.ChosenAction.Type && aa.Card1Id == card1.InstanceID && aa.Card2Id != -1;
        })
        .Select(
            aa => aa.Card2Id ) 
          );
        string playArg = "\"" + card1Title + "\"";
        string targetArg = GetQuotedNameOrLocatorString( card2, targetChoices ) ?? "";
        
        // We don't want to do quoted names for any card that's not in HQ or Grip
        if(card1.Zone != CardInstanceZoneType.HQ && card1.Zone != CardInstanceZoneType.Grip) {
          // Cards played from anywhere other than HQ or Grip are written as locators. Their title,
          // plus any target's title, goes into the trailing comment so the line stays readable.
          playArg = GetCardLocatorString( card1 );
          mComment = card1.Info.Title;
          if(card2 != null) {
            mComment += " targeting " + card2.Info.Title;
          }
        }
        
        // Without a target, PlayCard takes one argument; with a target, the second argument is the
        // target's title or locator.
        if(card2 == null) {
          Emit("test." + whoDecidedString + ".PlayCard(" + playArg + ");");
        }
        else {
          Emit("test." + whoDecidedString + ".PlayCard(" + playArg + ", " + targetArg + ");");
        }
        break;
        case PlayerActionType.InstallCorp:
          // where are we installing it?
          string installServerString = "_FAIL";
          // A null server means the install creates a new remote, which gives Install_NewRemote.
          // Otherwise the suffix names the server kind.
          if( server1 == null ) {
            installServerString = "_NewRemote";
          }
          if( server1 is HQ ) {
            installServerString = "_HQ";
          }
          if( server1 is RnD ) {
            installServerString = "_RnD";
          }
          if( server1 is Archives ) {
            installServerString = "_Archives";
          }
          if( server1 is RemoteServer ) {
            installServerString = "_Remote";
          }
          // When the chosen action is face up, an extra ", true" argument is appended.
          string facedownPart = faceUp ? ", true" : "";
          // An index of -1 covers central servers and new remotes, so no server index argument is
          // written. HQ cards are named by title, and cards from other zones by locator.
          if( server1Index == -1 ) {
            // installing on the server itself
            if( card1.Zone == CardInstanceZoneType.HQ ) {
              
              Emit("test." + whoDecidedString + ".Install" + installServerString + "(\"" + card1Title + "\"" + facedownPart + ");");
            }
            else {
              Emit("test." + whoDecidedString + ".Install" + installServerString + "( " + GetCardLocatorString( card1 ) + facedownPart + " );");
            }
          }
          else {
            // remote server
            if( card1.Zone == CardInstanceZoneType.HQ ) {
              Emit( string.Format( "test.{0}.Install{1}(\"{2}\", {3}{4});", whoDecidedString, installServerString, card1Title, server1Index, facedownPart ) );
            }
            else {
              Emit( string.Format( "test.{0}.Install{1}( {2}, {3}{4} );", whoDecidedString, installServerString, GetCardLocatorString( card1 ), server1Index, facedownPart ) );
            }
          }
          break;
        case PlayerActionType.Run:
          string runServerString = "_FAIL";
          if( server1 is HQ ) {
            runServerString = "HQ";
          }
          if( server1 is RnD ) {
            runServerString = "RnD";
          }
          if( server1 is Archives ) {
            runServerString = "Archives";
          }
          if( server1 is RemoteServer ) {
            runServerString = "Remote";
          }
          // Central runs take no argument, and remote runs pass the remote's index, for example
          // RunRemote(0).
          if( server1Index == -1 ) {
            Emit( "test." + whoDecidedString + ".Run" + runServerString + "();" );
          }
          else {
            Emit( string.Format( "test.{0}.Run{1}({2});", whoDecidedString, runServerString, server1Index ) );
          }
          break;
        
        case PlayerActionType.ShakeTag:
          Emit("test.Runner.ShakeTag();");
          break;
        case PlayerActionType.PassPriority:
          // Passing means declining a trigger inside a reaction window. Otherwise it is a plain
          // Pass, commented with the run state during a run or with the paid ability window label
          // outside one.
          if( mGameSession.TimingEngine.InReactionWindow() ) {
            Emit("test." + whoDecidedString + ".DeclineTrigger();");
          }
          else if( mGameSession.GameState.RunState != RunState.None ) {
            mComment = string.Format( "Run - {0}", mGameSession.GameState.RunState );
            Emit( "test." + whoDecidedString + ".Pass();" );
          }
          else {
            mComment = GetPawString();
            Emit( "test." + whoDecidedString + ".Pass();" );
          }
          break;
        case PlayerActionType.PassPrevention:
          Emit("test." + whoDecidedString + ".PassPreventionWindow();");
          break;
        case PlayerActionType.Activate:
          // Three encodings are tried in order: the only legal ability, an ability found by a tag
          // unique on the card, and finally an ability index.
          int abilityId = aaResponse.ChosenAction.AbilityId;
          Ability newAbility;
          List<Ability> activatedAbilities = card1.GetFinalPaidAbilities();
          // The distinct cards that have any Activate action offered. They are used to choose
          // between a quoted title and a locator for the source card.
          List<CardInstance> activationSourceOptions = availableActionsRequest
                .Actions.Where( (Netrunner.Protocol.AvailableActionModel aa) => {
            return aa.Type == PlayerActionType.Activate;
          } )
          .Select( 
              aa => aa.Card1Id ).Distinct().ToList()
          .Select( id => mGameSession.GameState.GetInstanceFromId( id ) ).ToList();
          newAbility = activatedAbilities.FirstOrDefault(a=>a.AbilityId == abilityId);
          
          // The number of Activate actions offered for this same card. A card with one paid
          // ability can still be offered more than one activation.
          int activationCountForSameCard = availableActionsRequest.Actions.Count( aa => aa.Type == PlayerActionType.Activate && aa.Card1Id == aaResponse.ChosenAction.Card1Id );
          if(activatedAbilities.Count == 1 && activationCountForSameCard == 1){
            // Used only when the card has exactly one paid ability and exactly one activation is
            // offered for it.
            Emit("test." + whoDecidedString + ".ActivateOnlyLegalAbility(" + GetQuotedNameOrLocatorString(card1, activationSourceOptions) + ");");
          }
          else if(newAbility != null && newAbility.Tags.Count > 0 && (activatedAbilities.Count( ability => ability.Tags.Contains( newAbility.Tags[0] ) ) == 1) ) {
            // Used when the chosen ability's first tag appears on exactly one of the card's paid
            // abilities, so that tag identifies the ability.
            Emit( string.Format("test.{0}.ActivateAbilityByTag( AbilityTag.{1}, {2});", whoDecidedString, newAbility.Tags[0], GetQuotedNameOrLocatorString(card1, activationSourceOptions)));
          }
          else {
            // The ability index is counted within whichever list contains the ability. When the
            // ability is not a final paid ability, the paid interrupt list is searched instead,
            // and First throws if the ability is missing there too.
            string abilitySubtype = "NonInterrupt";
            Ability paidAbility = activatedAbilities.FirstOrDefault( a => a.AbilityId == abilityId );
            if( paidAbility == null ) {
              abilitySubtype = "PaidInterrupt";
              activatedAbilities = card1.CardRules.GetPaidInterruptAbilities();
              paidAbility = activatedAbilities.First( a => a.AbilityId == abilityId );
            }
            int abilityIndex = activatedAbilities.IndexOf( paidAbility );
            
            Emit( string.Format("test.{0}.Activate{1}AbilityByIndex({2}, {3});", whoDecidedString, abilitySubtype, GetCardLocatorString( card1 ), abilityIndex ) );
          }
          break;
        case PlayerActionType.Rez:
          // Rez uses the same server lookup and index layout as Advance, with Rez method names.
          Server serverToRez = mGameSession.GameState.GetServerByCardInstance( card1 );
          int serverToRezIndex = mGameSession.GameState.RemoteServers.IndexOf(serverToRez as RemoteServer);
          string serverToRezType = "_FAIL";
          if( serverToRez is HQ ) {
            serverToRezType = "HQ";
          }
          if( serverToRez is RnD ) {
            serverToRezType = "RnD";
          }
          if( serverToRez is Archives ) {
            serverToRezType = "Archives";
          }
          if( serverToRez is RemoteServer ) {
            serverToRezType = "Remote";
          }
          
          if( card1.Info.Type == CardType.ICE ) {
            int rezIceIndex = serverToRez.Ice.IndexOf( card1 );
            if( serverToRez is RemoteServer ) {
              Emit( string.Format("test.{0}.Rez{1}Ice({2},{3});", whoDecidedString, serverToRezType, serverToRezIndex, rezIceIndex ) );
            }
            else {
              Emit( string.Format("test.{0}.Rez{1}Ice({2});", whoDecidedString, serverToRezType, rezIceIndex ) );
            }
          }
          else {
            RemoteServer rezRemote = serverToRez as RemoteServer;
            if( rezRemote != null ) {
              int rezRootIndex = rezRemote.Root.IndexOf( card1 );
              Emit( string.Format("test.{0}.Rez{1}Card({2},{3});", whoDecidedString, serverToRezType, serverToRezIndex, rezRootIndex ) );
            }
            else {
              int rezRootIndex = (serverToRez as CentralServer).Root.IndexOf( card1 );
              Emit( string.Format("test.{0}.Rez{1}Root({2});", whoDecidedString, serverToRezType, rezRootIndex ) );
            }
          }
          break;
        case PlayerActionType.Score:
          // Scoring assumes the card sits in a remote server's Root. The call passes the server
          // index followed by the card's position in Root.
          RemoteServer scoreServer = mGameSession.GameState.GetServerByCardInstance( card1 ) as RemoteServer;
          int scoreServerIndex = mGameSession.GameState.RemoteServers.IndexOf(scoreServer as RemoteServer);
          int scoreRootIndex = scoreServer.Root.IndexOf( card1 );
          Emit( string.Format( "test.{0}.ScoreRemoteCard({1},{2});", whoDecidedString, scoreServerIndex, scoreRootIndex ) );
          break;
        case PlayerActionType.SelectTrigger:
          bool isReactionWindow = mGameSession.TimingEngine.InReactionWindow();
          // Inside a reaction window the trigger comes from the reaction window instances;
          // otherwise it comes from the prevention triggers. The ability index is taken from the
          // matching list on the source card: triggered abilities or triggered interrupt
          // abilities.
          List<AbilityActivation> abilities = isReactionWindow ? mGameSession.TimingEngine.GetActivatableReactionWindowInstances() : mGameSession.TimingEngine.GetPreventionTriggerInstances();
          AbilityActivation activation = abilities.First( t => t.AbilityActivationId == aaResponse.ChosenAction.TriggerId );
          Ability triggeredAbility = activation.Ability;
          CardInstance card = activation.Data.SourceCard;
          string sourceCardTitle = card.Info.Title;
          int sourceCardId = card.InstanceID;
          List<Ability> triggeredAbilities = isReactionWindow ? card.CardRules.GetTriggeredAbilities() : card.CardRules.GetTriggeredInterruptAbilities();
          int triggeredAbilityIndex = triggeredAbilities.IndexOf(triggeredAbility);
          
          // True when a different card with the same title also offers a trigger, which means the
          // source must be written as a locator. In that case the comment is card1's title.
          bool anyPresent = abilities.Exists( t => t.Data.SourceCard.Info.Title == sourceCardTitle && t.Data.SourceCard.InstanceID != sourceCardId );
          if(anyPresent) {
            mComment = card1.Info.Title;
          }
          // True when this source card offers more than one trigger, which means the ability index
          // must be written.
          bool triggerBySourceIndex = abilities.Count( t => t.Data.SourceCard.InstanceID == sourceCardId ) > 1;
          
          // The PickFirst part of the name refers to the fact that there could be two triggers
          // from the same card, but only one will appear because the other's used
          if(anyPresent && triggerBySourceIndex) {
            // The two flags select one of four call forms. For example, two copies of the same
            // card, each with one trigger, take the PickFirstTriggerBySourceCard form with a
            // locator.
            Emit( string.Format("test.{0}.PickTriggerByIndex({1}, {2});", whoDecidedString, GetCardLocatorString(card), triggeredAbilityIndex) );
          }
          else if(anyPresent) {
            Emit("test." + whoDecidedString + ".PickFirstTriggerBySourceCard(" + GetCardLocatorString(card) + ");");
          }
          else if(triggerBySourceIndex) {
             Emit( string.Format("test.{0}.PickFirstTriggerByIndex(\"{1}\", {2});", whoDecidedString, sourceCardTitle, triggeredAbilityIndex ) );
          }
          else {
            Emit("test." + whoDecidedString + ".PickFirstTriggerBySourceName(\"" + sourceCardTitle + "\");");
          }
          
          break;
        case PlayerActionType.Wish:
          // Command.Wish convenience. Must be done after the card is submitted, via SelectCardName
          mIsWishing = true;
          break;
        case PlayerActionType.BasicAccessTrash:
          Emit("test." + whoDecidedString + ".AccessTrash();");
          break;
        case PlayerActionType.StealAccessedCard:
          Emit("test." + whoDecidedString + ".AccessSteal();");
          break;
        case PlayerActionType.ReturnAccessedCard:
          Emit("test." + whoDecidedString + ".AccessReturn();");
          break;
        default:
          // Action types without a handler produce a plain text line in the output.
          Emit(string.Format( "No handler for {0}", aaResponse.ChosenAction.Type ) );
          break;
      }
      return;
    }

    Netrunner.Protocol.ChooseCardsResponse ccResponse = response as Netrunner.Protocol.ChooseCardsResponse;
    if( ccResponse != null ) {
      Netrunner.Protocol.ChooseCardsRequest chooseCardsRequest = request as Netrunner.Protocol.ChooseCardsRequest;
      // Both the offered ids and the chosen ids are resolved to card instances, so their titles
      // can be compared.
      List<CardInstance> options = chooseCardsRequest.OptionIds.Select(
          id => mGameSession.GameState.GetInstanceFromId( id )
          ).ToList();
      
      List<CardInstance> chosen = ccResponse.ChosenCards.Select(
          id => mGameSession.GameState.GetInstanceFromId( id )
          ).ToList();
      // The trailing comment depends on the wait reason. For install trashing, an empty choice is
      // marked as declining to trash.
      if( waitState.Reason == WaitReason.InstallTrash ) {
        if( chosen.Count == 0 ) {
          mComment = "No trash on install";
        }
        else {
          mComment = "Install trashing";
        }
      }
      else if( waitState.Reason == WaitReason.PickTargets ) {
        AbilityActivation activation = mGameSession.TimingEngine.GetExecutingAbilityActivation();
        mComment = "Targets for " + activation.Data.SourceCard?.ToString();
      }
      else if( waitState.Reason == WaitReason.EffectChoice ) {
        mComment = GetEffectChoiceComment();
      }
      
      // Chosen cards whose title appears on more than one offered card. For example, picking one
      // of two offered copies of the same title puts that card here, and a locator is then needed.
      List<CardInstance> duplicateNameChoices = chosen.Where(
          chosenCard => options.Count(
            optionCard => optionCard.Info.Title == chosenCard.Info.Title ) > 1 ).ToList();
      
      // A PickCards that needs a locator
      if( duplicateNameChoices.Count > 0 &&
        waitState.Reason != WaitReason.Discard ) {
        // Locators replace titles, and the comment lists the chosen cards by their ToString text.
        // Discards skip this branch and always use titles.
        mComment = string.Join( ", ", chosen );
        Emit( "test." + whoDecidedString + ".PickCards( " + string.Join(", ", chosen.Select( c => GetCardLocatorString( c ) )) + " );" );
        return;
      }
      
      // Works for discard
      IEnumerable<string> choices = chosen.Select(
          card => "\"" + card.Info.Title + "\"" );
      // Titles are joined with commas into a Discard or PickCards call. An empty choice becomes
      // PickNoCards.
      if(choices.Any() ) {
        string pickMethod = waitState.Reason == WaitReason.Discard ? "Discard" : "PickCards";
        string choicesString = string.Join( ",", choices );
        Emit( string.Format( "test.{0}.{1}( {2} );", whoDecidedString, pickMethod, choicesString ) );
      }
      else {
        // This is for pick none
        Emit( "test." + whoDecidedString + ".PickNoCards();" );
      }
      return;
    }
    
    Netrunner.Protocol.ChooseNextAccessResponse accessResponse = response as Netrunner.Protocol.ChooseNextAccessResponse;
    if( accessResponse != null ) {
      // HQ and R&D accesses need no argument. Any other choice names a known card, written by
      // Archives discard index, by central Root index, or by remote title or index.
      if( accessResponse.ChoiceType == NextAccessChoiceType.NextHQ ) {
        Emit( "test." + whoDecidedString + ".AccessNextHQCard();" );
      }
      else if( accessResponse.ChoiceType == NextAccessChoiceType.NextRnD ) {
        Emit( "test." + whoDecidedString + ".AccessNextRnDCard();" );
      }
      else {
        Netrunner.Protocol.ChooseNextAccessRequest accessRequest = request as Netrunner.Protocol.ChooseNextAccessRequest;
        List<CardInstance> options = accessRequest.KnownCardIds.Select(
            id => mGameSession.GameState.GetInstanceFromId( id )
            ).ToList();
            
        CardInstance accessedCardInstance = mGameSession.GameState.GetInstanceFromId( accessResponse.KnownCardId );
        if(accessedCardInstance.Zone == CardInstanceZoneType.Archives) {
          Emit( string.Format( "test.{0}.AccessArchivesCard( {1} );", whoDecidedString, mGameSession.GameState.Archives.Discard.IndexOf( accessedCardInstance ) ) );
          return;
        }
        if(accessedCardInstance.Zone == CardInstanceZoneType.CorpInstalled) {
          CentralServer server = accessedCardInstance.Server as CentralServer;
          if(server != null) {
            // A central server that is neither HQ nor RnD is taken to be Archives.
            string serverName = "Archives";
            if(server is HQ) {
              serverName = "HQ";
            }
            else if(server is RnD) {
              serverName = "RnD";
            }
            Emit( string.Format( "test.{0}.Access{1}Root( {2} );", whoDecidedString, serverName, server.Root.IndexOf( accessedCardInstance ) ) );
            return;
          }
        }
        string accessedCardName = accessedCardInstance.Info.Title;
        // When more than one known card shares the accessed title, the index into KnownCardIds is
        // written instead of the title. For example, with two known copies of the same title,
        // accessing the second writes AccessRemoteCard( 1 ).
        int accessedCardTwins = options.Count( optionCard => optionCard.Info.Title == accessedCardName );
        if(accessedCardTwins > 1)
        {
          int accessKnownIndex = accessRequest.KnownCardIds.IndexOf( accessedCardInstance.InstanceID );
          Emit( string.Format( "test.{0}.AccessRemoteCard( {1} );", whoDecidedString, accessKnownIndex ) );
        }
        else {
          Emit( "test." + whoDecidedString + ".AccessRemoteCard(\"" + accessedCardName + "\");" );
        }
      }
      return;
    }
    
    Netrunner.Protocol.JackOutOrContinueDecisionResponse jackResponse = response as Netrunner.Protocol.JackOutOrContinueDecisionResponse;
    if( jackResponse != null ) {
      if( jackResponse.Choice == JackOutDecision.Continue ) {
        Emit( "test." + whoDecidedString + ".ContinueRun();" );
      }
      else {
        Emit( "test." + whoDecidedString + ".JackOut();" );
      }
      return;
    }
    
    Netrunner.Protocol.SelectSimpleOptionResponse simpleResponse = response as Netrunner.Protocol.SelectSimpleOptionResponse;
    if( simpleResponse != null ) {
      Netrunner.Protocol.SelectSimpleOptionRequest simpleReq = request as Netrunner.Protocol.SelectSimpleOptionRequest;
      
      // The special-cased thing where keep hand/take a mulligan looks just like select simple option
      if( simpleReq.Options.Count >= 2 && simpleReq.Options[0].ToLower() == "keep hand" && simpleReq.Options[1].ToLower() == "take a mulligan" ) {
        if(simpleResponse.ChosenIndices[0] == 0) {
          Emit( "test." + whoDecidedString + ".KeepHand();" );
        }
        else
        {
          Emit( "test." + whoDecidedString + ".TakeMulligan();" );
        }
      }
      else
      {
        // Otherwise the chosen indices are written, and the comment shows the matching option
        // texts.
        string indices = string.Join( ",",  simpleResponse.ChosenIndices.Select( i => i.ToString() ) );
        mComment = string.Join(",", simpleResponse.ChosenIndices.Select( i => simpleReq.Options[i]));
        Emit( "test." + whoDecidedString + ".PickSimple(" + indices + ");" );
      }
      return;
    }
    
    Netrunner.Protocol.NumericDecisionResponse numericResponse = response as Netrunner.Protocol.NumericDecisionResponse;
    if( numericResponse != null ) {
      // Numbers are always written with PickNumber; only the comment changes with the wait reason.
      if( waitState.Reason == WaitReason.EffectChoice ) {
        mComment = GetEffectChoiceComment();
      }
      else if( waitState.Reason == WaitReason.Trace ) {
        mComment = "Trace credits";
      }
      else if( waitState.Reason == WaitReason.Psi ) {
        mComment = "Psi credits";
      } else {
        mComment = "???";
      }
      Emit( string.Format( "test.{0}.PickNumber({1});", whoDecidedString, numericResponse.Value ) );
      return;
    }
    
    Netrunner.Protocol.SelectServerResponse serverResponse = response as Netrunner.Protocol.SelectServerResponse;
    if( serverResponse != null ) {
      // Server choices use the same naming as runs: no argument for central servers, and the
      // remote index for remotes.
      Server pickServer = mGameSession.GameState.GetServerByID(serverResponse.Choice);
      int pickServerIndex = mGameSession.GameState.RemoteServers.IndexOf(pickServer as RemoteServer);
      string pickServerString = "_FAIL";
      if( pickServer is HQ ) {
        pickServerString = "HQ";
      }
      if( pickServer is RnD ) {
        pickServerString = "RnD";
      }
      if( pickServer is Archives ) {
        pickServerString = "Archives";
      }
      if( pickServer is RemoteServer ) {
        pickServerString = "Remote";
      }
      if( pickServerIndex == -1 ) {
        Emit( "test." + whoDecidedString + ".Pick" + pickServerString + "();" );
      }
      else {
        Emit( string.Format( "test.{0}.Pick{1}({2});", whoDecidedString, pickServerString, pickServerIndex ) );
      }
      return;
    }
    
    Netrunner.Protocol.SelectCreditSourcesResponse creditResponse = response as Netrunner.Protocol.SelectCreditSourcesResponse;
    if( creditResponse != null ) {
      
      Netrunner.Protocol.SelectCreditSourcesRequest creditReq = request as Netrunner.Protocol.SelectCreditSourcesRequest;
      // When only one legal credit source exists, nothing is written.
      if(creditReq.LegalSources.Count > 1) {
        // The card sources that were offered, used to decide whether each chosen card is written
        // by title or by locator.
        List<CardInstance> cardSources = mGameSession.GameState.GetInstanceListFromIds( creditReq.LegalSources.Where( cs => cs.Type == Netrunner.Protocol.CreditSourceType.Card ).Select( cs => cs.CardId ) ).ToList();
        List<string> chosenSources = new List<string>();
        foreach( var cs in creditResponse.ChosenSources ) {
          switch( cs.Type ) {
            case Netrunner.Protocol.CreditSourceType.Pool:
              chosenSources.Add( string.Format( "test.FromPool( {0} )", cs.Amount ) );
              break;
            case Netrunner.Protocol.CreditSourceType.BadPublicity:
              chosenSources.Add( string.Format( "test.FromBadPublicity( {0} )", cs.Amount ) );
              break;
            case Netrunner.Protocol.CreditSourceType.Card:
              chosenSources.Add( string.Format( "test.FromCard( {0}, {1} )", GetQuotedNameOrLocatorString(mGameSession.GameState.GetInstanceFromId( cs.CardId ), cardSources ), cs.Amount ) );
              break;
            case Netrunner.Protocol.CreditSourceType.Temp:
              chosenSources.Add( string.Format( "test.FromTemp( {0} )", cs.Amount ) );
              break;
            default:
              // A source type without a handler produces a text line and adds no entry.
              Emit( string.Format( "Missing codegen for SelectCreditSourcesResponse from {0}", cs.Type ) );
              break;
          }
          
          // If no entry has been added yet, the loop stops. This only happens when the first
          // chosen source has an unhandled type, and the remaining sources are then skipped.
          if( chosenSources.Count < 1 ) {
            break;
          }
        }
        if( chosenSources.Count > 0 ) {
          Emit( "test." + whoDecidedString + ".SelectCreditSources(" + string.Join( ", ", chosenSources ) + ");" );
        }
      }
      return;
    }
    
    Netrunner.Protocol.OrderCardsResponse orderResponse = response as Netrunner.Protocol.OrderCardsResponse;
    if( orderResponse != null ) {
      // Ordered cards are always written as locators, and their names go into the trailing
      // comment.
      List<CardInstance> ordered = mGameSession.GameState.GetInstanceListFromIds( orderResponse.OrderedCardIds );
      mComment = string.Join(", ", ordered);
      Emit( "test." + whoDecidedString + ".OrderCards( " + string.Join(", ", ordered.Select( c => GetCardLocatorString( c ) )) + " );" );
      return;
    }
    
    Netrunner.Protocol.GroupCardsResponse groupResponse = response as Netrunner.Protocol.GroupCardsResponse;
    if( groupResponse != null ) {
      // Written over several lines. Each group line starts with spaces, so Emit adds no mComment
      // to it, and the group's names are appended inline instead.
      Emit( "test." + whoDecidedString + ".GroupCards( new List<List<CardInstance>>() {" );
      foreach( List<int> group in groupResponse.OrderedGroups ) {
        
        List<CardInstance> orderedGroup = mGameSession.GameState.GetInstanceListFromIds( group );
        Emit( "    new List<CardInstance>() { " + string.Join(", ", orderedGroup.Select( c => GetCardLocatorString( c ) )) + " }, //" + ( orderedGroup.Count > 0 ? string.Join(", ", orderedGroup ) : "No cards" ) );
      }
      Emit( "} );" );
      return;
    }
    
    
    Netrunner.Protocol.SelectCardNameResponse nameResponse = response as Netrunner.Protocol.SelectCardNameResponse;
    if( nameResponse != null ) {
      // The codegen for Wish goes off the name request.
      if( mIsWishing ) {
        mIsWishing = false;
        Emit( "test." + whoDecidedString + ".Wish(\"" + nameResponse.Name + "\");" );
      }
      return;
    }
    
    Netrunner.Protocol.SelectSubroutinesResponse subResponse = response as Netrunner.Protocol.SelectSubroutinesResponse;
    if( subResponse != null ) {
      // The chosen subroutine indices are passed as the call's arguments.
      Emit( "test." + whoDecidedString + ".PickSubs( " + string.Join( ", ", subResponse.ChosenIndices ) + " );" );
      return;
    }
    
    Netrunner.Protocol.ChooseCardTypeResponse typeResponse = response as Netrunner.Protocol.ChooseCardTypeResponse;
    if( typeResponse != null ) {
      Emit( string.Format( "test.{0}.PickCardType( CardType.{1} );", whoDecidedString, typeResponse.Choice ) );
      return;
    }
    
    // Response types without a handler produce a text line in the output.
    Emit( "No handler for " + response );
  }

  /// <summary>
  /// Describes the effect being chosen for by its executing activation's source card. With no
  /// activation it returns fallback text, and it throws if an activation exists but has null Data.
  /// </summary>
  string GetEffectChoiceComment() {
    AbilityActivation abilityInProgress = mGameSession.TimingEngine.GetExecutingAbilityActivation();
    if( abilityInProgress == null ) {
      return "some kind of old effect";
    }
    else if( abilityInProgress.Data != null ) {
      return "for " + abilityInProgress.Data.SourceCard?.ToString();
    }
    throw new Exception( "abilityInProgress.Data is null somehow" );
  }

  /// <summary>
  /// Script lines are padded to 50 characters and given the current comment. For example,
  /// "test.Runner.Pass();" with comment "Click 2 PAW" gains "   //Click 2 PAW" after the padding.
  /// The length test guarantees five characters for Substring.
  /// </summary>
  public void Emit( string emittance ) {
    if( emittance.Length > 4 &&
        emittance.Substring(0, 5) == "test." &&
        mComment != "" ) {
      emittance = string.Format( "{0,-50}   //{1}", emittance, mComment );
    }
    Entries.Add( emittance );
  }
}
