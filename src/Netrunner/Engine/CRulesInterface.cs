using System;
using System.Linq;
using System.Collections.Generic;

namespace Netrunner.Engine
{
    public class CRulesInterface
    {
        /// <summary>
        /// The only state; GameState, TimingEngine, TurnHistory, PlayerLog and the optional
        /// AiKnowledgeEventStreams are all reached through it.
        /// </summary>
        private GameSession mGameSession;

        public CRulesInterface(GameSession gs)
        {
            mGameSession = gs;
        }

        /// <summary>
        /// Moves the starting hand one card at a time by always taking index 0. MOVE_CARD_INTERNAL
        /// removes the moved card from RnD.Deck or Stack, so the next top card slides into index 0.
        /// Unlike DrawCards, this produces no triggers, log entries, history or AI events. The hand
        /// size is read again on every loop pass, and an empty deck makes the list indexer throw.
        /// </summary>
        public void DrawStartingHand(PlayerSide player)
        {
            for (int i = 0; i < mGameSession.GameState.GetStartingHandSize(player); i++)
            {
                // Any PlayerSide other than these two makes the loop run without moving anything.
                if (player == PlayerSide.Corporation)
                {
                    MOVE_CARD_INTERNAL(mGameSession.GameState.RnD.Deck[0], CardInstanceZoneType.HQ);
                }
                else if (player == PlayerSide.Runner)
                {
                    MOVE_CARD_INTERNAL(mGameSession.GameState.Stack[0], CardInstanceZoneType.Grip);
                }
            }
        }

        /// <summary>
        /// Trashes a batch. Each card gets a fresh clone that goes to the Heap for runner cards or
        /// to Archives for all others, while the original goes to ColdStorage and stays reachable
        /// through NewVersion. Triggers carry both versions, so handlers can see where the card
        /// was. Cards hosted on a trashed card are trashed afterwards by a recursive call with
        /// TrashReason.IllegalHost and no source effect.
        /// </summary>
        public void TrashCardsDirect(
            List<CardInstance> cardsToTrash,
            RulesEffect sourceEffect,
            TrashReason reason)
        {
            // An empty list returns before any trigger fires, so callers such as RezCard can pass
            // an empty uniqueness list without checking.
            if (cardsToTrash.Count == 0)
            {
                return;
            }

            // Cards already in a trash pile, or already replaced and parked in ColdStorage, are
            // skipped so they are not trashed again.
            List<CardInstance> filteredCardsToTrash = cardsToTrash
                .Where(card => card.Zone != CardInstanceZoneType.Archives &&
                               card.Zone != CardInstanceZoneType.Heap &&
                               card.Zone != CardInstanceZoneType.ColdStorage)
                .ToList();

            // Clones are kept in the same order as filteredCardsToTrash, because the per-card loop
            // below pairs them by index.
            List<CardInstance> trashedCardClones = new List<CardInstance>();
            // All clones are built before any trigger fires, so the group trigger can receive the
            // complete list of new versions.
            foreach (CardInstance card in filteredCardsToTrash)
            {
                // Create a new card instance first so we can fire the trash triggers.

                CardInstance clone = new CardInstance(card.Info, mGameSession.TimingEngine, mGameSession.GameState,
                    mGameSession.GameState.GetNextId(),
                    mGameSession.GameState.GetNextCardIndex());

                // Corp cards the runner has not seen are trashed face down, so the runner
                // doesn't get visibility into them
                var trashedFaceDown = clone.Info.Side == PlayerSide.Corporation &&
                                      card.RunnerVisibilityOverride == false &&
                                      (card.CardState == CardState.Unrezzed ||
                                       card.CardState == CardState.FaceDown ||
                                       card.CardState == CardState.None);

                // Only corp cards that are unrezzed, face down or stateless, and not flagged as
                // visible to the runner, go face down; everything else, including every runner
                // card, goes face up. MOVE_CARD_INTERNAL leaves FaceUp and FaceDown untouched when
                // a card enters Archives, so this choice survives the later move. Example: an
                // unrezzed corp ice with RunnerVisibilityOverride true lands face up.
                clone.SetCardState(trashedFaceDown ? CardState.FaceDown : CardState.FaceUp);

                trashedCardClones.Add(clone);
                //Do not reset ws visibilty overrides so that they can be checked in timing.
                // in timing afterwards is not a good time to have changed how they are because
                // the trashing effect could have already been responded to while they were still trashed
                clone.CorpVisibilityOverride = card.CorpVisibilityOverride;
                clone.RunnerVisibilityOverride = card.RunnerVisibilityOverride;
            }

            // When some of the batch came from HQ, the cards left behind in HQ lose their
            // runner-visibility flag. The trashed ones keep theirs, which was already copied onto
            // their clones above.
            if (filteredCardsToTrash.Any(c => c.Zone == CardInstanceZoneType.HQ))
            {
                //This will cover the case of some cards being trashed from hand, but not others
                // So we need to reset it for any that remain in hand. (Fire power, Sly)
                //Doing this here is hacky, but I dont know what the better way to do it would be.
                foreach (CardInstance card in mGameSession.GameState.HQ.Hand)
                {
                    if (!filteredCardsToTrash.Contains(card))
                    {
                        card.RunnerVisibilityOverride = false;
                    }
                }
            }

            // The group trigger fires once for the whole batch before any per-card trigger, with
            // originals and clones in matching order.
            mGameSession.TimingEngine.FireTrigger(new TriggerParameters()
            {
                TriggerType = EventTrigger.OnGroupTrashed,
                OriginalCardList = filteredCardsToTrash,
                SubjectCardList = trashedCardClones,
                EffectSource = sourceEffect,
            });

            for (int i = 0; i < filteredCardsToTrash.Count; i++)
            {
                CardInstance trashedCard = filteredCardsToTrash[i];
                CardInstance clone = trashedCardClones[i];

                // For each card, the broadcast OnOtherTrashed fires first, then OnTrashed directly
                // on the clone, then OnCardUninstalled, but only when the original was installed
                // on either side.
                mGameSession.TimingEngine.FireTrigger(new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnOtherTrashed,
                    OriginalCard = trashedCard,
                    SubjectCard = clone,
                    EffectSource = sourceEffect,
                    TrashReason = reason
                });

                mGameSession.TimingEngine.FireDirectTrigger(clone, new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnTrashed,
                    OriginalCard = trashedCard,
                    SubjectCard = clone,
                    EffectSource = sourceEffect,
                    TrashReason = reason
                });

                if (trashedCard.Zone == CardInstanceZoneType.CorpInstalled ||
                    trashedCard.Zone == CardInstanceZoneType.Rig)
                {
                    mGameSession.TimingEngine.FireTrigger(new TriggerParameters()
                    {
                        TriggerType = EventTrigger.OnCardUninstalled,
                        OriginalCard = trashedCard,
                        SubjectCard = clone,
                        EffectSource = sourceEffect
                    });
                }

                // Create persistent effects.

                foreach (Ability ability in trashedCard.GetFinalTriggeredAbilities())
                {
                    // Persistent abilities survive as delayed triggers only when the trashed card
                    // is the one currently being accessed; they are scoped to the current run.
                    if (!ability.IsPersistentAbility)
                    {
                        continue;
                    }

                    if (mGameSession.TimingEngine.GetAccessedCard() != trashedCard)
                    {
                        continue;
                    }

                    // The creation data points at the original instance, which stays in
                    // ColdStorage, so the ability can still refer to it after the clone takes its
                    // place.
                    ability.DelayedTriggerCreationData = new AbilityInvocationData
                    (
                        mGameSession.GameState,
                        mGameSession.TimingEngine
                    )
                    {
                        SourceCard = trashedCard
                    };

                    ability.DelayedTriggerDuration = RulesScope.Run;
                    mGameSession.GameState.DelayedTriggers.Add(ability);
                }

                foreach (StateEffect persistentStateEffect in trashedCard.StateEffects
                             .Where(se => se.StaticAbilitySource?.IsPersistent ?? false))
                {
                    // Persistent static effects move from the card to the global list with run
                    // scope, and the state effects are marked dirty.
                    persistentStateEffect.Scope = RulesScope.Run;
                    mGameSession.GameState.GlobalStateEffects.Add(persistentStateEffect);
                    mGameSession.GameState.MarkStateEffectDirty();
                }

                // Compute validity of hosting.

                int idxOfIceOnServer = -1;
                // The ice position is read now, while the card is still on the server; after the
                // move, IndexOf would return -1.
                if (mGameSession.GameState.CurrentServer != null)
                {
                    idxOfIceOnServer = mGameSession.GameState.CurrentServer.Ice.IndexOf(trashedCard);
                }

                // Ice at indices 0 through IceRemainingInRun - 1 has not been passed yet. Example:
                // with IceRemainingInRun at 3 and the trashed ice at index 1, 1 <= 2 holds, so the
                // count drops to 2 below unless that ice is the approached or encountered one.
                bool wasRemainingIceInRun =
                    idxOfIceOnServer != -1 &&
                    idxOfIceOnServer <= mGameSession.GameState.IceRemainingInRun - 1;

                CardInstance encountered = mGameSession.TimingEngine.GetEncounteredIce();
                CardInstance approached = mGameSession.TimingEngine.GetApproachedIce();

                // Runner cards go to the Heap; every other side goes to Archives.
                var zone = trashedCard.Info.Side == PlayerSide.Runner
                    ? CardInstanceZoneType.Heap
                    : CardInstanceZoneType.Archives;
                // History is written while trashedCard.Zone still holds the source zone, which
                // AddCardMovedRecord receives as the origin.
                mGameSession.GameState.TurnHistory
                    .AddTrashRecord(trashedCard, sourceEffect, sourceEffect?.AbilitySource, reason);
                mGameSession.GameState.TurnHistory
                    .AddCardMovedRecord(trashedCard, clone, trashedCard.Zone, zone, sourceEffect);

                if (mGameSession.GameState.AccessedCard == trashedCard)
                {
                    ///During an access.  Note that we can't just check if we're the approached
                    // or encountered card because CurrentlyEncounteredCard is not supposed to be nulled
                    // not because of a lack of encounter but just lack of current targeting
                    // (See Sand Storm or mid-run Whistleblower)

                    mGameSession.TimingEngine.ForceEndAccess();
                    // The runner saw a card trashed during its access, so its clone is forced face
                    // up even if it was chosen face down above.
                    clone.SetCardState(CardState.FaceUp);
                }

                // Approach or encounter cleanup takes the place of the count decrement; only ice
                // the run has not reached lowers IceRemainingInRun here.
                if (approached == trashedCard)
                {
                    mGameSession.TimingEngine.CleanUpEncounterOrApproachDueToUninstall(trashedCard);
                }
                else if (encountered == trashedCard)
                {
                    mGameSession.TimingEngine.CleanUpEncounterOrApproachDueToUninstall(trashedCard);
                }
                else if (wasRemainingIceInRun)
                {
                    mGameSession.GameState.IceRemainingInRun--;
                }

                // All work above assumed the current location of the card. Now that we're done with that, do the move internal.
                CardInstanceZoneType oldZone = trashedCard.Zone;
                // Index and server are captured before either move, so the AI event can report
                // where the card left from.
                int oldIndexInZone = trashedCard.GetIndexInZone();
                Server oldServer = trashedCard.Server;

                // The clone is placed first, then the original goes to ColdStorage. That branch of
                // MOVE_CARD_INTERNAL restores Server from LastServer, so the parked original still
                // knows its server.
                MOVE_CARD_INTERNAL(clone, zone);
                MOVE_CARD_INTERNAL(trashedCard, CardInstanceZoneType.ColdStorage);

                mGameSession.AiKnowledgeEventStreams?.CardMoved(trashedCard, clone, oldZone, zone, oldIndexInZone, oldServer, clone.GetIndexInZone(),
                    null);

                // The version links and the IdChanges map let code that holds the old instance or
                // its id find the new one.
                trashedCard.NewVersion = clone;
                clone.OldVersion = trashedCard;
                mGameSession.GameState.IdChanges.Add(trashedCard.InstanceID, clone.InstanceID);

                //This is basically a hyper-specific behavior.
                // its a bit funky and should probably use some refactoring in the future
                // if normal trash rules dictate anything other than hosted cards going into the same
                // trash zone ever. This may have to change.
                // I have set up some functions a little bit like this in move card back to zone for
                // corp draw card (by frantic) but that was about just moving them back to zones
                // without creating new cards.
                List<CardInstance> hostedClones = trashedCard.HostChildren.ToList<CardInstance>();
                // Hosted cards are copied out before the host's list is cleared, and the trashed
                // card is detached from its own host, so neither side keeps a link to the parked
                // original.
                trashedCard.HostChildren.Clear();
                if (trashedCard.HostParent != null)
                {
                    trashedCard.HostParent.HostChildren.Remove(trashedCard);
                    trashedCard.HostParent = null;
                }

                // Hosted cards already in this batch are left to the outer loop, and the rest are
                // trashed recursively. The recursion ends because each trashed card loses its
                // hosted list, and an empty list returns at once.
                List<CardInstance> hostedCardsToTrash =
                    hostedClones.Where(hc => !filteredCardsToTrash.Contains(hc)).ToList();
                TrashCardsDirect(hostedCardsToTrash, null, TrashReason.IllegalHost);
            }
        }

        /// <summary>
        /// Gives originalCard's move to newCard in the target zone, with every rule side effect:
        /// run bookkeeping, visibility flags, history, AI events, and triggers for install, score,
        /// steal and forfeit. newCard may be the same instance as originalCard, as in
        /// MoveIceToServer_Outermost; when it differs, the original goes to ColdStorage and the two
        /// are linked. inwardOfIndex only matters for ice installed during a run, and the credit
        /// counts are copied into trigger parameters.
        /// </summary>
        public void MoveCardWithSideEffects(
            CardInstance originalCard,
            CardInstance newCard,
            CardInstanceZoneType zone,
            CardMoveType moveType,
            Server server,
            int position,
            CardInstance host,
            bool moveToFront,
            MoveCardsEffect sourceEffect,
            bool inwardOfIndex = false,
            AbilityActivation resolutionTimeActionSourceActivation = null,
            int corpCreditsSpent = 0,
            int runnerCreditsSpent = 0)
        {
            bool wasRemainingIceInRun = false;
            bool wasApproachedIce = false;
            bool wasEncounteredIce = false;
            // True for a move from one corp-board spot to another, such as a change of server or
            // position.
            bool wasInstalledCorpCardMoved = originalCard.Zone == CardInstanceZoneType.CorpInstalled &&
                                             zone == CardInstanceZoneType.CorpInstalled;
            // && binds tighter than ||, so this is true for leaving CorpInstalled or for leaving
            // the Rig; despite its name, it covers runner cards too.
            bool wasUninstalledCorpCard = originalCard.Zone == CardInstanceZoneType.CorpInstalled &&
                                          zone != CardInstanceZoneType.CorpInstalled ||
                                          (originalCard.Zone == CardInstanceZoneType.Rig &&
                                           zone != CardInstanceZoneType.Rig);

            CardInstanceZoneType oldZone = originalCard.Zone;

            // Compute run authors for error handling because we have to do a lot of hacky things
            // because Cascade and possibly other cards can run reentrantly (card can be uninstalled in middle of uninstalling it).
            // Our code is aware of how to deal with that in timing. We'll just assert that the same assumptions are true in this
            // funcs
            if (mGameSession.TimingEngine.GetRunState() != RunState.None)
            {
                Server runServer = mGameSession.TimingEngine.GetRunServer();

                CardInstance approached = mGameSession.TimingEngine.GetApproachedIce();
                CardInstance encountered = mGameSession.TimingEngine.GetEncounteredIce();

                wasApproachedIce = originalCard == approached;
                wasEncounteredIce = originalCard == encountered;

                // runServer is dereferenced, so any run state other than None needs a run server.
                int indexOfIceOnServer = runServer.Ice.IndexOf(originalCard);
                // Unlike the trash path, the strict < leaves out the ice at index
                // IceRemainingInRun - 1, the current run position. Example: with IceRemainingInRun
                // at 3, index 0 or 1 counts as remaining, and index 2 sets lastIceWasMoved
                // instead.
                wasRemainingIceInRun =
                    indexOfIceOnServer != -1 &&
                    indexOfIceOnServer < mGameSession.GameState.IceRemainingInRun - 1;

                bool lastIceWasMoved = indexOfIceOnServer + 1 == mGameSession.GameState.IceRemainingInRun;
                // These asserts require a card to be at most one of approached, encountered or
                // still ahead, and require approached or encountered ice to sit at the current run
                // position.
                Asserts.True(!(wasApproachedIce && wasEncounteredIce));
                Asserts.True(!(wasApproachedIce && wasRemainingIceInRun));
                Asserts.True(!(wasEncounteredIce && wasRemainingIceInRun));
                Asserts.True((!wasEncounteredIce && !wasApproachedIce) || lastIceWasMoved);
            }

            // An access of the moved card ends before the card leaves, as in TrashCardsDirect.
            if (mGameSession.TimingEngine.GetAccessedCard() == originalCard)
            {
                mGameSession.TimingEngine.ForceEndAccess();
            }

            // These are mimicked in MoveCardInstanceToZoneBack (used for frantic discover corp)
            if (oldZone == CardInstanceZoneType.Grip)
            {
                // Returning a grip card to the Stack marks the new card as known to the runner and
                // clears the corp visibility flag on every card from GetGripForRevealOrTrash. Any
                // other move out of the grip carries the corp flag across.
                if (zone == CardInstanceZoneType.Stack)
                {
                    newCard.RunnerVisibilityOverride = true;
                    mGameSession.GameState.GetGripForRevealOrTrash().ForEach(x => x.CorpVisibilityOverride = false);
                }
                else
                {
                    newCard.CorpVisibilityOverride = originalCard.CorpVisibilityOverride;
                }
            }
            else if (oldZone == CardInstanceZoneType.HQ)
            {
                // Every HQ exit except Steal clears the runner visibility flag on all cards in HQ.
                // The asserts tie each move type to its one allowed target zone, and any other
                // target zone reaches Asserts.Unreachable.
                if (moveType == CardMoveType.Install)
                {
                    Asserts.True(zone == CardInstanceZoneType.CorpInstalled);
                    mGameSession.GameState.HQ.Hand.ForEach(x => x.RunnerVisibilityOverride = false);
                }
                else if (moveType == CardMoveType.Play)
                {
                    Asserts.True(zone == CardInstanceZoneType.EventOpPlayZone);
                    mGameSession.GameState.HQ.Hand.ForEach(x => x.RunnerVisibilityOverride = false);
                }
                else if (moveType == CardMoveType.Trash)
                {
                    Asserts.True(zone == CardInstanceZoneType.Archives);
                    mGameSession.GameState.HQ.Hand.ForEach(x => x.RunnerVisibilityOverride = false);
                }
                else if (moveType == CardMoveType.Steal)
                {
                    // It must be the case that server has a "scored" version of the agenda.
                    // this is legitimately a no-op because we should be instructed to create a new
                    // agenda in the victory pile?
                }
                else if (zone == CardInstanceZoneType.RnD)
                {
                    mGameSession.GameState.HQ.Hand.ForEach(x => x.RunnerVisibilityOverride = false);
                    newCard.CorpVisibilityOverride = true;
                }
                else if (zone == CardInstanceZoneType.CorpScorePile)
                {
                    // It must be the case that server has a "scored" version of the agenda.
                    // this is legitimately a no-op because we should be instructed to create a new
                    // agenda in the victory pile?
                    mGameSession.GameState.HQ.Hand.ForEach(x => x.RunnerVisibilityOverride = false);
                }
                else if (zone == CardInstanceZoneType.CorpExile)
                {
                    // this put into the corp exile doesn't have a sources at all at the moment.
                    mGameSession.GameState.HQ.Hand.ForEach(x => x.RunnerVisibilityOverride = false);
                }
                else if (zone == CardInstanceZoneType.RunnerScorePile)
                {
                    mGameSession.GameState.HQ.Hand.ForEach(x => x.RunnerVisibilityOverride = false);
                }
                else
                {
                    Asserts.Unreachable($"Unexpected zone: {zone}");
                }
            }
            else if (oldZone == CardInstanceZoneType.Heap)
            {
                // This may break (override set and cleared to true?).
                // nothing we do to recursion is clean.
                // removing anywhere in heap code didn't fix mug + removal recursion bug either
                newCard.CorpVisibilityOverride = originalCard.CorpVisibilityOverride;
            }
            else if (oldZone == CardInstanceZoneType.RnD)
            {
                // This may break (override set and cleared to true?).
                // nothing we do to recursion is clean.
                // removing anywhere in heap code didn't fix mug + removal recursion bug either
                if (zone == CardInstanceZoneType.RnD)
                {
                    //temporarily revealed to corp, face down card moved to top / bottom being rechecked
                    // need to clear the overrides so cards get re-flipped over if any moves after

                    originalCard.CorpVisibilityOverride = false;
                    originalCard.RunnerVisibilityOverride = false;
                }
                else
                {
                    // Moves out of R&D into any other zone carry both visibility flags over to the
                    // new card.
                    newCard.CorpVisibilityOverride = originalCard.CorpVisibilityOverride;
                    newCard.RunnerVisibilityOverride = originalCard.RunnerVisibilityOverride;
                }
            }
            else if (oldZone == CardInstanceZoneType.Stack)
            {
                if (zone == CardInstanceZoneType.Stack)
                {
                    //Temporarily revealed to runner.  Clear to ensure re-hiding
                    originalCard.CorpVisibilityOverride = false;
                    originalCard.RunnerVisibilityOverride = false;
                }
                else
                {
                    // another case that might break (changing recursion registered creds (backdoor network)
                    // (hire mule -> move void to backdoor network)
                    newCard.CorpVisibilityOverride = originalCard.CorpVisibilityOverride;
                    newCard.RunnerVisibilityOverride = originalCard.RunnerVisibilityOverride;
                }
            }
            else if (oldZone == CardInstanceZoneType.Archives)
            {
                // A card leaving Archives is known to the runner only if it was face up there.
                newCard.RunnerVisibilityOverride = originalCard.CardState == CardState.FaceUp;

                if (originalCard.CardState == CardState.FaceDown)
                {
                    //If this card is being removed and its face down. To preserve that, set all other cards
                    // to visible by runner to false (Which theyd be if taken off the discard by frantic)
                    // (Generic removal from the game before FACE UP had been set)
                    mGameSession.GameState.Archives.Discard.ForEach(x => x.RunnerVisibilityOverride = false);
                }
            }
            else if (oldZone == CardInstanceZoneType.CorpInstalled)
            {
                // When a card leaves the corp board, the runner knows it if it was face up, rezzed
                // or already flagged, and the corp flag is always set.
                newCard.RunnerVisibilityOverride =
                    originalCard.CardState == CardState.FaceUp || originalCard.CardState == CardState.Rezzed ||
                    originalCard.RunnerVisibilityOverride;
                newCard.CorpVisibilityOverride = true;
            }
            else if (oldZone == CardInstanceZoneType.Rig)
            {
                // This mirrors the Rig case: the runner flag is always set, and the corp flag only
                // if the card was face up or already flagged.
                newCard.CorpVisibilityOverride =
                    originalCard.CardState == CardState.FaceUp || originalCard.CorpVisibilityOverride;
                newCard.RunnerVisibilityOverride = true;
            }
            
            
            // The old index and server are read before the move, because MOVE_CARD_INTERNAL clears
            // Server and removes the card from its list.
            int oldIndexInZone = originalCard.GetIndexInZone();
            // oldServer may be nullptr (some cards["Gost" core set] don't have an associated
            // leave server function). It might be impactful to display where the card moved from... old server can be useful from mcts for stealing ice/leaving behind a card
            Server oldServer = originalCard.Server;
            // MOVE_CARD_INTERNAL only asserts on host; for Rig installs, the hosting link is made
            // later by GameState.HostCard.
            MOVE_CARD_INTERNAL(newCard, zone, server, position, host, moveToFront);

            mGameSession.AiKnowledgeEventStreams?.CardMoved(originalCard, newCard, oldZone, zone, oldIndexInZone, oldServer, newCard.GetIndexInZone(), server);

            // Run bookkeeping is applied after the move, using flags computed from the card's old
            // position.
            if (wasRemainingIceInRun)
            {
                mGameSession.GameState.IceRemainingInRun--;
            }

            // Approached ice is cleaned up whether it moved on the board or left it. Encountered
            // ice is cleaned up only when it left the board; when it only moved on the board, the
            // encounter follows it to its new place.
            if (wasApproachedIce)
            {
                if (wasInstalledCorpCardMoved ||
                    wasUninstalledCorpCard)
                {
                    mGameSession.TimingEngine.CleanUpEncounterOrApproachDueToUninstall(originalCard);
                }
            }
            else if (wasEncounteredIce)
            {
                if (wasUninstalledCorpCard)
                {
                    mGameSession.TimingEngine.CleanUpEncounterOrApproachDueToUninstall(originalCard);
                }
                else if (wasInstalledCorpCardMoved)
                {
                    //Note that this function does nothing in the case we're not encountering ice
                    mGameSession.TimingEngine.FollowMovedEncounteredIce();
                }
            } 


            // Only a replacement instance sends the original to ColdStorage; when the same
            // instance is passed, it stays where it was just placed.
            if (newCard != originalCard)
            {
                // This implements cold storage behavior.
                // It might be bad form to do this on other than CardMoveType.Trash moves?
                MOVE_CARD_INTERNAL(originalCard, CardInstanceZoneType.ColdStorage);
                originalCard.NewVersion = newCard;
                newCard.OldVersion = originalCard;
                mGameSession.GameState.IdChanges.Add(originalCard.InstanceID, newCard.InstanceID);
            }

            // OnCardUninstalled carries both versions and the credits spent, and it fires before
            // any install, score or steal trigger below.
            if (wasUninstalledCorpCard)
            {
                //This behavior moved to before the other triggers the host kill uses this trigger.
                mGameSession.TimingEngine.FireTrigger(new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnCardUninstalled,
                    OriginalCard = originalCard,
                    SubjectCard = newCard,
                    EffectSource = sourceEffect,
                    CorpCreditsSpent = corpCreditsSpent,
                    RunnerCreditsSpent = runnerCreditsSpent
                });
            }

            mGameSession.GameState.TurnHistory.AddCardMovedRecord(originalCard, newCard, oldZone, zone, sourceEffect);
            // Only the first matching branch runs: corp install, any other move onto the corp
            // board, Rig install, score, steal, then forfeit. Any other move fires nothing
            // further.
            if (moveType == CardMoveType.Install && zone == CardInstanceZoneType.CorpInstalled)
            {
                Asserts.True(newCard != null, "Installing null card in server");
                // The asserts require that non-upgrade, non-ice cards go only into remote servers,
                // that position is non-negative and is non-zero only for ice, and that position is
                // not above server.Ice.Count.
                Asserts.True(newCard.Info.Type == CardType.Upgrade || server is RemoteServer || newCard.IsIce,
                    "Installing null card or non-Upgrade in a central server");
                Asserts.True(position >= 0);
                Asserts.True(position == 0 || newCard.IsIce);
                Asserts.True(server == null || !(position > server.Ice.Count));
                // A corp card that arrives by install is always unrezzed, whatever state
                // MOVE_CARD_INTERNAL left it in.
                newCard.SetCardState(CardState.Unrezzed);

                //You end up in some weird card states in a mid-access.  Even though theres no actual rules
                // change this fixes "no point left/ remaining ice length increased" asserts in encouner selection
                if (newCard.IsIce &&
                    mGameSession.TimingEngine.GetRunState() != RunState.None &&
                    mGameSession.GameState.CurrentServer == server)
                {
                    //if we're installing immediately before the current IndexUtils,
                    // we get a new turn.
                    int index = mGameSession.GameState.IceRemainingInRun - 1;
                    // index is the current run position, and ice installed inward of it is still
                    // ahead, so IceRemainingInRun grows. Example: IceRemainingInRun 2 gives index
                    // 1, and installing at position 0 makes the count 3. With inwardOfIndex, index
                    // becomes 2, so position 1 counts as well.
                    if (inwardOfIndex)
                    {
                        index++;
                    }

                    if (position < index)
                    {
                        mGameSession.GameState.IceRemainingInRun++;
                    }
                }

                mGameSession.TimingEngine.FireTrigger(EventTrigger.OnOtherCorpCardInstalled, newCard);
            }
            else if (zone == CardInstanceZoneType.CorpInstalled)
            {
                //These happen whenever you do things like swap, or other non-standard movement onto the
                // corps board
                mGameSession.TimingEngine.FireTrigger(EventTrigger.OnInstalledCorpCardMoved, newCard);
            }
            else if (moveType == CardMoveType.Install && zone == CardInstanceZoneType.Rig)
            {
                if (host != null)
                {
                    // Hosting is recorded by instance ids after the card is already in the Rig.
                    mGameSession.GameState.HostCard(host.InstanceID, newCard.InstanceID);
                }

                //This order is important for scheherezade first then daemons
                newCard.Credits += newCard.CardRules.MaxRecurringCredits(newCard);

                // The card's own OnInstall fires before the broadcast OnOtherInstalled.
                mGameSession.TimingEngine.FireDirectTrigger(newCard, EventTrigger.OnInstall);

                mGameSession.TimingEngine.FireTrigger(new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnOtherInstalled,
                    SubjectCard = newCard,
                    ResolutionTimeActionSourceActivation = resolutionTimeActionSourceActivation,
                    CorpCreditsSpent = corpCreditsSpent,
                    RunnerCreditsSpent = runnerCreditsSpent,
                });

                // Any other copy with the same title already in the Rig is trashed after the new
                // copy is installed, so the newest copy stays.
                if (newCard.Info.IsUnique)
                {
                    //continue anyways
                    List<CardInstance> cardsToTrash = new List<CardInstance>();
                    foreach (CardInstance otherCard in mGameSession.GameState.AllCardInstances)
                    {
                        if (otherCard == newCard)
                        {
                            continue;
                        }

                        if (otherCard.Info.Title != newCard.Info.Title)
                        {
                            continue;
                        }

                        if (otherCard.Zone != CardInstanceZoneType.Rig)
                        {
                            continue;
                        }

                        cardsToTrash.Add(otherCard);
                    }

                    TrashCardsDirect(cardsToTrash, null, TrashReason.UniquenessViolation);
                }

#pragma warning disable format
                if (newCard.Info.Type == CardType.Hardware)
                {
                    if (newCard.Info.SubTypes.Any(c => c == Subtype.Console))
                    {
                        // Installing a console trashes every other console hardware in the Rig, in
                        // the same way as the uniqueness check above.
                        var cardsToTrash = new List<CardInstance>();
                        foreach (var otherCard in mGameSession.GameState.AllCardInstances)
                        {
                            if (otherCard == newCard) continue;
                            if (otherCard.Info.Type != CardType.Hardware) continue;
                            if (!otherCard.Info.SubTypes.Any(c => c == Subtype.Console)) continue;
                            if (otherCard.Zone != CardInstanceZoneType.Rig) continue;
                            cardsToTrash.Add(otherCard);
                        }
                        TrashCardsDirect(cardsToTrash, null, TrashReason.SingleConsoleRestriction);
                    }
                }
#pragma warning restore format
            }
            else if (moveType == CardMoveType.Score)
            {
                // Score and steal each fire the broadcast trigger before the card's own trigger,
                // write history, and then set TrashCurrentDueToAgendaScoreOrSteal on the timing
                // engine.
                mGameSession.TimingEngine.FireTrigger(new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnOtherScored,
                    OriginalCard = originalCard,
                    SubjectCard = newCard,
                    CorpCreditsSpent = corpCreditsSpent,
                    RunnerCreditsSpent = runnerCreditsSpent
                });
                mGameSession.TimingEngine.FireDirectTrigger(newCard, new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnScore,
                    OriginalCard = originalCard,
                    SubjectCard = newCard,
                    CorpCreditsSpent = corpCreditsSpent,
                    RunnerCreditsSpent = runnerCreditsSpent
                });
                mGameSession.GameState.TurnHistory.AddAgendaScoredRecord(originalCard, newCard, null);
                mGameSession.TimingEngine.TrashCurrentDueToAgendaScoreOrSteal = true;
            }
            else if (moveType == CardMoveType.Steal)
            {
                mGameSession.PlayerLog.AgendaStolen(newCard, sourceEffect);
                mGameSession.TimingEngine.FireTrigger(new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnOtherStolen,
                    OriginalCard = originalCard,
                    SubjectCard = newCard,
                    CorpCreditsSpent = corpCreditsSpent,
                    RunnerCreditsSpent = runnerCreditsSpent
                });
                mGameSession.TimingEngine.FireDirectTrigger(newCard, new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnStolen,
                    OriginalCard = originalCard,
                    SubjectCard = newCard,
                    CorpCreditsSpent = corpCreditsSpent,
                    RunnerCreditsSpent = runnerCreditsSpent
                });
                mGameSession.GameState.TurnHistory.AddAgendaStolenRecord(originalCard, newCard, sourceEffect);
                mGameSession.TimingEngine.TrashCurrentDueToAgendaScoreOrSteal = true;
            }
            else if (moveType == CardMoveType.Forfeit)
            {
                mGameSession.TimingEngine.FireTrigger(EventTrigger.OnOtherForfeited, newCard);
                mGameSession.TimingEngine.FireDirectTrigger(newCard, EventTrigger.OnForfeit);
                // sourceEffect is dereferenced here, so forfeit moves need a non-null source.
                mGameSession.GameState.TurnHistory.AddForfeitRecord(newCard, sourceEffect.AbilitySource);
            }
        }

        /// <summary>
        /// Exchanges the positions of two cards without creating new instances. The allowed pairs
        /// are two installed ice, two installed root cards, or one installed card with one
        /// uninstalled card of the same kind. Other combinations throw NotImplementedException or
        /// reach Asserts.Unreachable.
        /// </summary>
        public void SwapCardLocations(CardInstance a, CardInstance b)
        {
            // The AI event goes out first, while both cards still report their original zones,
            // indices and servers.
            mGameSession.AiKnowledgeEventStreams?.CardsSwapped(a, a.Zone, a.GetIndexInZone(), a.Server, b, b.Zone, b.GetIndexInZone(), b.Server);
            bool aOnBoard = a.Zone == CardInstanceZoneType.CorpInstalled ||
                            a.Zone == CardInstanceZoneType.Rig;

            bool bOnBoard = b.Zone == CardInstanceZoneType.CorpInstalled ||
                            b.Zone == CardInstanceZoneType.Rig;

            if (aOnBoard && bOnBoard)
            {
                //This is a swap between board and board. If either ice
                if (a.Info.Type == CardType.ICE && b.Info.Type == CardType.ICE)
                {
                    if (a.Zone == CardInstanceZoneType.CorpInstalled &&
                        b.Zone == CardInstanceZoneType.CorpInstalled)
                    {
                        Server aServer = mGameSession.GameState.GetServerByCardInstance(a);
                        int aIndex = aServer.Ice.IndexOf(a);

                        Server bServer = mGameSession.GameState.GetServerByCardInstance(b);
                        int bIndex = bServer.Ice.IndexOf(b);

                        CardInstance approached = mGameSession.TimingEngine.GetApproachedIce();
                        CardInstance encountered = mGameSession.TimingEngine.GetEncounteredIce();

                        //Swap Ice, two moves to trigger the onInstalled cleanup.  Same as trash + install thats hacky.
                        mGameSession.GameState.TurnHistory.AddCardMovedRecord(a, a, a.Zone, b.Zone, null);
                        mGameSession.GameState.TurnHistory.AddCardMovedRecord(b, b, b.Zone, a.Zone, null);

                        // Each card goes into the other's recorded slot, and the two moves in a
                        // row still swap correctly on one server. Example: ice [a, x, b] becomes
                        // [x, b, a] when a moves to index 2, then [b, x, a] when b moves to index
                        // 0.
                        MOVE_CARD_INTERNAL(a,
                            CardInstanceZoneType.CorpInstalled,
                            bServer, bIndex,
                            null /* host */,
                            false /* moveToFront */);
                        MOVE_CARD_INTERNAL(b,
                            CardInstanceZoneType.CorpInstalled,
                            aServer, aIndex,
                            null /* host */,
                            false /* moveToFront */);

                        // Each server keeps the same number of ice, so IceRemainingInRun is left
                        // alone; encountered ice is followed to its new slot.
                        if (encountered == a || encountered == b)
                        {
                            mGameSession.TimingEngine.FollowMovedEncounteredIce();
                        }

                        mGameSession.TimingEngine.FireTrigger(EventTrigger.OnInstalledCorpCardMoved, a);
                        mGameSession.TimingEngine.FireTrigger(EventTrigger.OnInstalledCorpCardMoved, b);
                    }
                    else
                    {
                        Asserts.Unreachable();
                    }
                }
                else if (a.CanBeInRoot && b.CanBeInRoot)
                {
                    Server remoteA = mGameSession.GameState.GetServerByCardInstance(a);
                    Server remoteB = mGameSession.GameState.GetServerByCardInstance(b);

                    //Exchange of 2 root cards, two remote server root cards (Overmind gets exchanged)
                    mGameSession.GameState.TurnHistory.AddCardMovedRecord(a, a, a.Zone, b.Zone, null);
                    mGameSession.GameState.TurnHistory.AddCardMovedRecord(b, b, b.Zone, a.Zone, null);

                    // Root cards ignore the position argument, because MOVE_CARD_INTERNAL appends
                    // non-ice cards to the server's Root list.
                    MOVE_CARD_INTERNAL(a, CardInstanceZoneType.CorpInstalled, remoteB, 0, null, false);
                    MOVE_CARD_INTERNAL(b, CardInstanceZoneType.CorpInstalled, remoteA, 0, null, false);
                    mGameSession.TimingEngine.FireTrigger(EventTrigger.OnInstalledCorpCardMoved, a);
                    mGameSession.TimingEngine.FireTrigger(EventTrigger.OnInstalledCorpCardMoved, b);
                }
                else
                {
                    throw new NotImplementedException("Swapping of 2 installed cards only supports 2 ice or 2 root" +
                                                      " cards");
                }
            }
            else if (aOnBoard || bOnBoard)
            {
                // This is a swap of ice onboard and offboard, or root onboard and offboard
                CardInstance currentEncounter = mGameSession.TimingEngine.GetEncounteredIce();
                CardInstance approachable = mGameSession.TimingEngine.GetApproachedIce();

                // board is the installed card and offBoard the other one. The installed card's
                // counters are zeroed and its hosted cards trashed before it leaves.
                CardInstance board = aOnBoard ? a : b;
                CardInstance offBoard = aOnBoard ? b : a;
                Server server = board.Server;
                int indexInServer = -1;

                Asserts.True(board.IsIce == offBoard.IsIce,
                    "Can't mix and match ice/non-ice when swapping");

                board.VirusCounters = 0;
                board.PowerCounters = 0;
                board.AgendaCounters = 0;

                TrashCardsDirect(board.HostChildren, null, TrashReason.IllegalHost);
                //effectively cannot be hosts?

                if (board.IsIce)
                {
                    // The ice index is taken before the board card is removed, so inserting the
                    // incoming ice at that index after removal fills the same slot. Example: [p,
                    // board, q] at index 1 becomes [p, q], then [p, offBoard, q].
                    indexInServer = server.Ice.IndexOf(board);
                }

                // The board card takes offBoard's current zone with no server, so it is appended
                // to that zone's pile.
                MOVE_CARD_INTERNAL(board, offBoard.Zone);
                if (offBoard.IsIce)
                {
                    MOVE_CARD_INTERNAL(offBoard,
                        CardInstanceZoneType.CorpInstalled,
                        server, indexInServer,
                        null /* host */,
                        false /* moveToFront */);
                    // The incoming card is installed unrezzed and fires the same triggers as an
                    // install followed by a board move.
                    offBoard.SetCardState(CardState.Unrezzed);

                    // Approached or encountered ice that is swapped off the board is cleaned up as
                    // if it were uninstalled.
                    if (currentEncounter == board || approachable == board)
                    {
                        mGameSession.TimingEngine.CleanUpEncounterOrApproachDueToUninstall(board);
                    }

                    mGameSession.TimingEngine.FireTrigger(EventTrigger.OnOtherCorpCardInstalled, offBoard);
                    mGameSession.TimingEngine.FireTrigger(EventTrigger.OnInstalledCorpCardMoved, offBoard);
                }
                else if (offBoard.CanBeInRoot)
                {
                    // this would be an exchange of an Agenda with an overmind for example.
                    MOVE_CARD_INTERNAL(offBoard,
                        CardInstanceZoneType.CorpInstalled,
                        server, 0,
                        null /* host */,
                        false /* moveToFront */);
                    offBoard.SetCardState(CardState.Unrezzed);
                    mGameSession.TimingEngine.FireTrigger(EventTrigger.OnOtherCorpCardInstalled, offBoard);
                    mGameSession.TimingEngine.FireTrigger(EventTrigger.OnInstalledCorpCardMoved, offBoard);
                }
                else if (offBoard.RunnerInstallable)
                {
                    throw new NotImplementedException("Runner card swapping not implemented");
                }
                else
                {
                    Asserts.Unreachable();
                }
            }
            else
            {
                throw new NotImplementedException("Swapping of 2 non-installed cards not supported");
            }
        }


        /// <summary>
        /// Shortcut for moves that need no server, position, host or front placement.
        /// </summary>
        public void MOVE_CARD_INTERNAL(CardInstance card, CardInstanceZoneType zone)
        {
            MOVE_CARD_INTERNAL(card, zone, null, 0, null, false);
        }

        /// <summary>
        /// Asserts that the arguments fit the zone, detaches the card from its host, removes it
        /// from every list it could be in, inserts it into a server if one is given, and then
        /// applies the zone's card state and container. No triggers, history or AI events come from
        /// here; callers add them. Removal scans every container, so the caller does not need to
        /// know the card's current zone.
        /// </summary>
        public void MOVE_CARD_INTERNAL(
            CardInstance card, CardInstanceZoneType zone,
            Server server,
            int position,
            CardInstance host,
            bool moveToFront)
        {
            Asserts.True(card != null);
            // moveToFront is allowed only for R&D and the Stack, a server only for CorpInstalled,
            // and a host only for CorpInstalled or the Rig.
            Asserts.True(!moveToFront || zone == CardInstanceZoneType.RnD || zone == CardInstanceZoneType.Stack);
            Asserts.True(zone == CardInstanceZoneType.CorpInstalled || server == null);

            Asserts.True(zone == CardInstanceZoneType.CorpInstalled || zone == CardInstanceZoneType.Rig || host == null);
            // LastServer is saved before Server is cleared, and the ColdStorage case below
            // restores it.
            card.LastServer = card.Server;

            if (card.HostParent != null)
            {
                card.HostParent.HostChildren.Remove(card);
                card.HostParent = null;
            }

            // Remove is called on every container whether or not the card is in it, so the card is
            // in none of them before it is added to one.
            mGameSession.GameState.RunnerScorePile.Remove(card);
            mGameSession.GameState.CorpScorePile.Remove(card);
            mGameSession.GameState.Rig.Remove(card);
            mGameSession.GameState.REMOVE_CARD_FROM_GRIP_INTERNAL(card);
            mGameSession.GameState.Stack.Remove(card);
            mGameSession.GameState.Heap.Remove(card);

            mGameSession.GameState.HQ.Ice.Remove(card);
            mGameSession.GameState.HQ.Hand.Remove(card);
            mGameSession.GameState.HQ.Root.Remove(card);

            mGameSession.GameState.RnD.Ice.Remove(card);
            mGameSession.GameState.RnD.Deck.Remove(card);
            mGameSession.GameState.RnD.Root.Remove(card);

            mGameSession.GameState.Archives.Ice.Remove(card);
            mGameSession.GameState.Archives.Discard.Remove(card);
            mGameSession.GameState.Archives.Root.Remove(card);

            mGameSession.GameState.SetAside.Remove(card);

            foreach (RemoteServer remote in mGameSession.GameState.RemoteServers)
            {
                remote.Ice.Remove(card);
                remote.Root.Remove(card);
            }

            card.Server = null;
            // The card also leaves every corp and runner looked-at pile, so any earlier look at it
            // no longer applies.
            foreach (List<CardInstance> corpLookatPile in mGameSession.GameState.CorpLookedAt.Values)
            {
                corpLookatPile.Remove(card);
            }

            foreach (List<CardInstance> runnerLookatPile in mGameSession.GameState.RunnerLookedAt.Values)
            {
                runnerLookatPile.Remove(card);
            }

            // LastZone takes the old zone here, and SetZone at the end records the new one.
            card.LastZone = card.Zone;


            // This behavior should never be attempted for host cards that have a parent,
            // it should be attempted when there's no host card (NAPD).
            if (server != null)
            {
                // We may consider handling moving a hosted card to an installed zone
                // but this does NOT do that, and it should never be the case that the corp tries
                // to directly install a hosted card in a remote server (I think)
                // It's fine to update the server right now though.
                card.Server = server;
                // Ice is inserted at position in the server's Ice list; any other card is appended
                // to Root, and position is ignored.
                if (card.IsIce)
                {
                    server.Ice.Insert(position, card);
                }
                else
                {
                    server.Root.Add(card);
                }
            }

            // Each case sets the face state and container for its zone. CorpInstalled has no case,
            // because the server block above already placed the card. EventOpPlayZone only sets
            // the state, so such a card sits in no list.
            switch (zone)
            {
                case CardInstanceZoneType.CorpId:
                    card.SetCardState(CardState.FaceUp);
                    mGameSession.GameState.CorpId = card;
                    break;

                case CardInstanceZoneType.HQ:
                    card.SetCardState(CardState.None);
                    mGameSession.GameState.HQ.Hand.Add(card);
                    card.Server = mGameSession.GameState.HQ;
                    break;

                case CardInstanceZoneType.RnD:
                    card.SetCardState(CardState.None);
                    if (moveToFront)
                    {
                        mGameSession.GameState.RnD.Deck.Insert(0, card);
                    }
                    else
                    {
                        mGameSession.GameState.RnD.Deck.Add(card);
                    }

                    card.Server = mGameSession.GameState.RnD;
                    break;

                case CardInstanceZoneType.Archives:
                    // Unrezzed or stateless cards enter Archives face down, and rezzed ones face
                    // up. A card that is already FaceUp or FaceDown keeps its state, which
                    // TrashCardsDirect relies on.
                    switch (card.CardState)
                    {
                        case CardState.Unrezzed:
                        case CardState.None:
                            card.SetCardState(CardState.FaceDown);
                            break;
                        case CardState.Rezzed:
                            // A rezzed card was visible to both players, so it goes to archives face up.
                            card.SetCardState(CardState.FaceUp);
                            break;
                    }

                    mGameSession.GameState.Archives.Discard.Add(card);
                    card.Server = mGameSession.GameState.Archives;
                    break;

                case CardInstanceZoneType.CorpScorePile:
                    card.SetCardState(CardState.FaceUp);
                    mGameSession.GameState.CorpScorePile.Add(card);
                    break;

                case CardInstanceZoneType.CorpExile:
                    card.SetCardState(CardState.FaceUp);
                    mGameSession.GameState.CorpExile.Add(card);
                    break;

                case CardInstanceZoneType.RunnerId:
                    card.SetCardState(CardState.FaceUp);
                    mGameSession.GameState.RunnerId = card;
                    break;

                case CardInstanceZoneType.RunnerScorePile:
                    card.SetCardState(CardState.FaceUp);
                    mGameSession.GameState.RunnerScorePile.Add(card);
                    break;

                case CardInstanceZoneType.RunnerExile:
                    card.SetCardState(CardState.FaceUp);
                    mGameSession.GameState.RunnerExile.Add(card);
                    break;

                case CardInstanceZoneType.Stack:
                    card.SetCardState(CardState.None);
                    if (moveToFront)
                    {
                        mGameSession.GameState.Stack.Insert(0, card);
                    }
                    else
                    {
                        mGameSession.GameState.Stack.Add(card);
                    }

                    break;

                case CardInstanceZoneType.Grip:
                    card.SetCardState(CardState.None);
                    mGameSession.GameState.ADD_CARD_TO_GRIP_INTERNAL(card);
                    break;

                case CardInstanceZoneType.Rig:
                    card.SetCardState(CardState.FaceUp);
                    mGameSession.GameState.Rig.Add(card);
                    break;

                case CardInstanceZoneType.Heap:
                    card.SetCardState(CardState.FaceUp);
                    mGameSession.GameState.Heap.Add(card);
                    break;

                case CardInstanceZoneType.EventOpPlayZone:
                    card.SetCardState(CardState.FaceUp);
                    break;

                case CardInstanceZoneType.ColdStorage:
                    // A card parked in ColdStorage keeps the server it had, restored from the
                    // LastServer saved above.
                    card.Server = card.LastServer;
                    break;
                case CardInstanceZoneType.SetAside:
                    mGameSession.GameState.SetAside.Add(card);
                    break;
            }

            //Hosted cards is always within the same type of contgainer as the parent
            //so we don't have to worry about that.
            card.SetZone(zone);
        }

        /// <summary>
        /// Moves an existing instance, looked up by id, to the end of a zone with no clone,
        /// triggers or history; it reports only the AI event. DrawCards uses it for each drawn
        /// card.
        /// </summary>
        public void MoveCardInstanceToZoneBack(int id, CardInstanceZoneType zone)
        {
            CardInstance card = mGameSession.GameState.GetInstanceFromId(id);
            CardInstanceZoneType oldZone = card.Zone;
            int oldIndexInZone = card.GetIndexInZone();
            Server oldServer = card.Server;
            
            MOVE_CARD_INTERNAL(card, zone);
            mGameSession.AiKnowledgeEventStreams?.CardMoved(card, card, oldZone, zone, oldIndexInZone, oldServer, card.GetIndexInZone(), null);
        }

        /// <summary>
        /// Moves an ice to the outermost position of a server without paying credits, with the
        /// side effects of a move.  Handles the case where the ice being moved is already on
        /// that server.
        /// </summary>
        public void MoveIceToServer_Outermost(CardInstance ice, Server server)
        {
            // pos starts at the end of the Ice list. If the ice is already on this server,
            // MOVE_CARD_INTERNAL removes it before inserting, so there is one slot fewer. Example:
            // three ice including this one gives pos 2, which is the end after removal.
            int pos = server.Ice.Count;

            if (server.Ice.Contains(ice))
            {
                pos--;
            }

            // The same instance is passed as both old and new card, so no ColdStorage move
            // happens, and the Move type goes to the OnInstalledCorpCardMoved branch.
            MoveCardWithSideEffects(ice, ice, CardInstanceZoneType.CorpInstalled,
                CardMoveType.Move, server, pos,
                null, false, null, false
                , null, 0, 0);
        }

        public void StartSearch(SearchEffect.SearchParams searchParams)
        {
            // Any zone other than R&D searches the Stack.
            List<CardInstance> cardPool = searchParams.SearchZone == CardInstanceZoneType.RnD
                ? mGameSession.GameState.RnD.Deck
                : mGameSession.GameState.Stack;
            // The pool is the live deck list rather than a copy, and SearchBaseline stores how
            // many cards the timing engine had already searched when this search began.
            searchParams.SearchBaseline = mGameSession.TimingEngine.GetSearchedCards().Count;

            mGameSession.GameState.SearchCardPool = cardPool;
            mGameSession.GameState.SearchParams = searchParams;
        }

        public void Shuffle(CardInstanceZoneType zone)
        {
            // Any zone other than R&D shuffles the Stack.
            List<CardInstance> deck =
                zone == CardInstanceZoneType.RnD ? mGameSession.GameState.RnD.Deck : mGameSession.GameState.Stack;

            //Durstenfeld. Shuffle the "Deck" in place to the last i
            int i = deck.Count;
            // The shuffle runs in place from the end: each pass draws idx from RNG over 0 and i,
            // lowers i, and swaps deck[idx] with deck[i], so the last slot is settled first.
            // Example with 3 cards: the first pass fills slot 2, the second fills slot 1, and the
            // loop stops. With 0 or 1 cards the loop is skipped, but the AI event, the visibility
            // reset and OnShuffle still happen.
            while (i > 1)
            {
                int idx = mGameSession.GameState.RNG.Next(0, i);
                i -= 1;

                //Swap deck[i] and deck[idx(
                CardInstance temp = deck[idx];
                deck[idx] = deck[i];
                deck[i] = temp;
            }

            mGameSession.AiKnowledgeEventStreams?.DeckShuffled(zone, deck);

            foreach (var c in deck)
            {
                //Forget everything about these cards.
                c.CorpVisibilityOverride = false;
                c.RunnerVisibilityOverride = false;
            }

            mGameSession.TimingEngine.FireTrigger(EventTrigger.OnShuffle);
        }

        /// <summary>
        /// Applies a chosen list of credit sources for one player. Credits held on cards come off
        /// those cards, the Pool and BadPublicity sums come off the player's pools, and then one
        /// OnCreditsSpent trigger and one history record per positive source are produced. Amounts
        /// are not clamped; the asserts only check that the pools can cover them.
        /// </summary>
        public void PayCreditsFromSources(
            PlayerSide side,
            List<Protocol.CreditSource> sources,
            Ability abilityCause,
            CardInstance cardCause)
        {
            // Clear all credits.  This happens before we decremenet pools to match the behavior when the player freaks out
            // and tries to spend more pool creds than what remains.
            foreach (Protocol.CreditSource spent in sources)
            {
                // Any source with a card id, whatever its type, is charged to that card; -1 means
                // no card.
                if (spent.CardId != -1)
                {
                    mGameSession.GameState.GetInstanceFromId(spent.CardId).Credits -= spent.Amount;
                }
            }
            
            // Example: a Pool source of 3 and a card source of 2 give poolCreditsSpent 3, take 2
            // off the card, and report totalSpent 5 in the trigger.
            int poolCreditsSpent = sources.Where(x => x.Type == Protocol.CreditSourceType.Pool).Sum(x => x.Amount);
            int badPublicityCreditsSpent = sources.Where(x => x.Type == Protocol.CreditSourceType.BadPublicity)
                .Sum(x => x.Amount);
            int currRunnerCreds = mGameSession.GameState.RunnerCredits;
            int currRunnerBadPublicityCreds = mGameSession.GameState.RunnerBadPublicityCredits;
            int currCorpCreds = mGameSession.GameState.CorpCredits;

            //Corp creds
            if (poolCreditsSpent > 0)
            {
                switch (side)
                {
                    case PlayerSide.Corporation:
                        Asserts.True(poolCreditsSpent <= currCorpCreds,
                            "Shouldn't be spending more pool credits than Corp has");
                        mGameSession.GameState.CorpCredits -= poolCreditsSpent;
                        break;

                    case PlayerSide.Runner:
                        Asserts.True(poolCreditsSpent <= currRunnerCreds,
                            "Shouldn't be spending more pool credits than Runner has");
                        mGameSession.GameState.RunnerCredits -= poolCreditsSpent;
                        break;
                }
            }

            //Badpub creds
            if (badPublicityCreditsSpent > 0)
            {
                switch (side)
                {
                    case PlayerSide.Corporation:
                        // A corp bad publicity spend only trips the assert; nothing is deducted.
                        Asserts.True(false, "Corporation should not be able to spend bad publicity credits");
                        break;

                    case PlayerSide.Runner:
                        Asserts.True(badPublicityCreditsSpent <= currRunnerBadPublicityCreds,
                            "Shouldn't be spending more bad publicity credits than Runner has");
                        mGameSession.GameState.RunnerBadPublicityCredits -= badPublicityCreditsSpent;
                        break;
                }
            }

            //Record creds
            int totalSpent = sources.Sum(s => s.Amount);
            // Nothing is triggered or recorded when the total is zero or less.
            if (totalSpent > 0)
            {
                List<SpentCreditSource> creditSources = new List<SpentCreditSource>();
                foreach (Protocol.CreditSource src in sources)
                {
                    // Sources with zero or negative amounts are left out of both the trigger's
                    // source list and the history.
                    if (src.Amount <= 0)
                    {
                        continue;
                    }

                    SpentCreditSource spentCredits = new SpentCreditSource()
                    {
                        Type = src.Type,
                        Amount = src.Amount,
                    };
                    if (src.CardId != -1)
                    {
                        spentCredits.SourceCard = mGameSession.GameState.GetInstanceFromId(src.CardId);
                    }

                    creditSources.Add(spentCredits);
                }

                // The whole total goes into the spending side's field of the trigger, and the
                // other side's field is 0.
                mGameSession.TimingEngine.FireTrigger(new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnCreditsSpent,
                    SubjectAbility = abilityCause,
                    SubjectCard = cardCause,
                    Player = side,
                    RunnerCreditsSpent = side == PlayerSide.Runner ? totalSpent : 0,
                    CorpCreditsSpent = side == PlayerSide.Corporation ? totalSpent : 0,
                    CreditSourcesSpent = creditSources
                });

                foreach (Protocol.CreditSource src in sources)
                {
                    if (src.Amount <= 0)
                    {
                        continue;
                    }

                    CardInstance card = null;
                    if (src.CardId != -1)
                    {
                        card = mGameSession.GameState.GetInstanceFromId(src.CardId);
                    }

                    mGameSession.GameState.TurnHistory.AddSpendCreditsRecord(side, src.Amount, card);
                }
            }
        }

        /// <summary>
        /// Attaches the effect to this session, gives it a fresh id from the same GetNextId counter
        /// that cards and servers use, and marks state effects dirty.
        /// </summary>
        public void RegisterGlobalStateEffect(StateEffect stateEffect)
        {
            stateEffect.GameState = mGameSession.GameState;
            stateEffect.TimingEngine = mGameSession.TimingEngine;
            stateEffect.StateID = mGameSession.GameState.GetNextId();
            mGameSession.GameState.GlobalStateEffects.Add(stateEffect);
            mGameSession.GameState.MarkStateEffectDirty();
        }

        /// <summary>
        /// Uses the same wiring as RegisterGlobalStateEffect, but the effect lives on the card and
        /// records that card as Owner; TrashCardsDirect later moves persistent ones to the global
        /// list.
        /// </summary>
        public void AddStateEffectToCard(StateEffect stateEffect, CardInstance card)
        {
            stateEffect.GameState = mGameSession.GameState;
            stateEffect.TimingEngine = mGameSession.TimingEngine;
            stateEffect.StateID = mGameSession.GameState.GetNextId();
            card.StateEffects.Add(stateEffect);
            mGameSession.GameState.MarkStateEffectDirty();
            stateEffect.Owner = card;
        }

        /// <summary>
        /// Pays every cost except credits, which go through PayCreditsFromSources. Trashing comes
        /// first, and setting RunnerVisibilityOverride beforehand makes TrashCardsDirect put the
        /// card face up. Clicks are spent next, then counter costs are taken from context itself.
        /// </summary>
        public void PayNonCreditCosts(CardInstance context, Costs costs, PlayerSide side, Ability abilityCause)
        {
            Asserts.True(costs.Credits == 0,
                "We've refactored all these cases into the credit source path. No credits should be spent here.");


            if (costs.TrashThis)
            {
                context.RunnerVisibilityOverride = true;
                TrashCardsDirect(new List<CardInstance>() { context }, null, TrashReason.Cost);
            }

            if (costs.Clicks > 0)
            {
                SpendClicks(side, costs.Clicks);
            }

            if (costs.VirusCounters > 0)
            {
                RemoveVirusCounter(context, costs.VirusCounters);
            }

            if (costs.AgendaCounters > 0)
            {
                RemoveAgendaCounter(context, costs.AgendaCounters);
            }

            if (costs.PowerCounters > 0)
            {
                RemovePowerCounter(context, costs.PowerCounters);
            }

            if (costs.AdvancementTokens > 0)
            {
                RemoveAdvancementToken(context, costs.AdvancementTokens);
            }
        }

        /// <summary>
        /// Rezzes a card, adds its recurring credits before OnRez, and fires the card's own rez
        /// trigger before the broadcast one. If the card is unique, every other rezzed installed
        /// corp card with the same title is then trashed; an empty list leaves TrashCardsDirect
        /// doing nothing.
        /// </summary>
        public void RezCard(CardInstance card)
        {
            card.SetCardState(CardState.Rezzed);
            
            // We don't handle hide events because to my knowledge nothing forces hiding ever.
            mGameSession.AiKnowledgeEventStreams?.CardSeen(card, card.Zone, card.Server, card.GetIndexInZone());

            //Recurring credits are gained on or before onRez.  Scheherezade needs this for daemon triggers.
            card.Credits += card.CardRules.MaxRecurringCredits(card);

            mGameSession.TimingEngine.FireDirectTrigger(card, EventTrigger.OnRez);
            mGameSession.TimingEngine.FireTrigger(EventTrigger.OnOtherRezzed, card);
            mGameSession.GameState.TurnHistory.AddRezRecord(card);

            List<CardInstance> cardsToTrash = new List<CardInstance>();
            if (card.Info.IsUnique)
            {
                foreach (CardInstance otherCard in mGameSession.GameState.AllCardInstances)
                {
                    if (otherCard == card)
                    {
                        continue;
                    }

                    if (otherCard.Info.Title != card.Info.Title)
                    {
                        continue;
                    }

                    if (otherCard.Zone != CardInstanceZoneType.CorpInstalled)
                    {
                        continue;
                    }

                    if (otherCard.CardState != CardState.Rezzed)
                    {
                        continue;
                    }

                    cardsToTrash.Add(otherCard);
                }
            }

            TrashCardsDirect(cardsToTrash, null, TrashReason.UniquenessViolation);
        }

        /// <summary>
        /// Opens a trace at CorpDeclare with both boosts reset; the values stay in GameState until
        /// EndTrace reads and clears them.
        /// </summary>
        public void StartTrace(TraceEffect source, int strength, Ability traceAssociatedAbility)
        {
            mGameSession.PlayerLog.TraceStart(source.Source, strength);
            mGameSession.GameState.TraceState = TraceState.CorpDeclare;
            mGameSession.GameState.TraceBaseStrength = strength;
            mGameSession.GameState.TraceCorpBoost = 0;
            mGameSession.GameState.TraceRunnerBoost = 0;
            mGameSession.GameState.TraceAssociatedAbility = traceAssociatedAbility;
            mGameSession.GameState.TraceSource = source;
            mGameSession.TimingEngine.FireTrigger(EventTrigger.OnTrace);
        }

        // TraceState.None is set before this returns.
        public void EndTrace()
        {
            int corpBoost = mGameSession.GameState.TraceCorpBoost;
            int runnerBoost = mGameSession.GameState.TraceRunnerBoost;
            int trace = mGameSession.GameState.TraceBaseStrength + corpBoost;
            int link = mGameSession.GameState.GetTotalBaseLink() + runnerBoost;
            // The trace succeeds only when it is strictly greater, so ties go to the link.
            // Example: base 3 plus boost 2 is 5, and link 1 plus boost 4 is 5, so the trace fails.
            bool success = trace > link;

            mGameSession.PlayerLog.TraceResult(success, mGameSession.GameState.TraceBaseStrength,
                mGameSession.GameState.GetTotalBaseLink(),
                mGameSession.GameState.TraceCorpBoost, mGameSession.GameState.TraceRunnerBoost);

            if (success)
            {
                // OnTraceSuccessful fires before the general OnTraceResult.
                mGameSession.TimingEngine.FireTrigger(EventTrigger.OnTraceSuccessful);
            }

            // The two boosts travel in the credits-spent fields of the event.
            TriggerParameters eventData = new TriggerParameters()
            {
                TriggerType = EventTrigger.OnTraceResult,
                CorpTraceStrength = trace,
                RunnerTraceStrength = link,
                CorpCreditsSpent = corpBoost,
                RunnerCreditsSpent = runnerBoost,
            };

            mGameSession.TimingEngine.FireTrigger(eventData);
            if (mGameSession.GameState.TraceAssociatedAbility != null)
            {
                // The trace's associated ability receives the same event data directly, after the
                // general trigger.
                mGameSession.TimingEngine.FireAbilityTrigger(mGameSession.GameState.TraceAssociatedAbility, eventData);
            }

            // Trace state is cleared only after all triggers have fired, so handlers still see the
            // trace values; Checkpoint runs last.
            mGameSession.GameState.TraceState = TraceState.None;
            mGameSession.GameState.TraceBaseStrength = 0;
            mGameSession.GameState.TraceCorpBoost = 0;
            mGameSession.GameState.TraceRunnerBoost = 0;
            mGameSession.GameState.TraceAssociatedAbility = null;
            mGameSession.GameState.TraceSource = null;
            mGameSession.TimingEngine.Checkpoint();
        }

        /// <summary>
        /// Unlike StartTrace, starting a psi game fires no trigger.
        /// </summary>
        public void StartPsi(PsiEffect source)
        {
            mGameSession.GameState.PsiState = PsiState.CorpDeclare;
            mGameSession.GameState.CorpPsiBid = 0;
            mGameSession.GameState.RunnerPsiBid = 0;
            mGameSession.GameState.PsiSource = source;
        }

        // PsiState.None is set before this returns.
        public void EndPsi()
        {
            CGameState state = mGameSession.GameState;
            // The bids travel in the credits-spent fields and are cleared only after the trigger
            // fires.
            mGameSession.TimingEngine.FireTrigger(new TriggerParameters()
            {
                TriggerType = EventTrigger.OnPsiRevealed,
                EffectSource = state.PsiSource,
                CorpCreditsSpent = state.CorpPsiBid,
                RunnerCreditsSpent = state.RunnerPsiBid
            });
            state.PsiState = PsiState.None;
            state.CorpPsiBid = 0;
            state.RunnerPsiBid = 0;
            state.PsiSource = null;
            mGameSession.TimingEngine.Checkpoint();
        }

        /// <summary>
        /// The timing engine breaks the subroutine first, so AllSubroutinesBroken already counts
        /// this break, and the all-broken record is written whenever every subroutine is then
        /// broken.
        /// </summary>
        public void BreakSubroutine(int index, RulesEffect effect)
        {
            mGameSession.TimingEngine.BreakSubroutine(index, effect);
            mGameSession.GameState.TurnHistory
                .AddSubroutineBreakRecord(mGameSession.GameState.EncounteredIce, effect, index);

            if (mGameSession.GameState.AllSubroutinesBroken())
            {
                mGameSession.GameState.TurnHistory
                    .AddAllSubroutinesBrokenRecord(mGameSession.GameState.EncounteredIce);
            }
        }

        /// <summary>
        /// Sets the card unrezzed, fires the card's own derez trigger before the broadcast one, and
        /// tells the AI stream the card is hidden again.
        /// </summary>
        public void DerezCard(CardInstance card, DerezEffect sourceEffect)
        {
            mGameSession.PlayerLog.CardDerezzed(card, sourceEffect);

            card.SetCardState(CardState.Unrezzed);
            mGameSession.TimingEngine.FireDirectTrigger(card, EventTrigger.OnDerez);
            mGameSession.TimingEngine.FireTrigger(EventTrigger.OnOtherDerezzed, card);
            mGameSession.GameState.TurnHistory.AddDerezRecord(card);

            mGameSession.AiKnowledgeEventStreams?.CardHidden(card);
        }

        public void SpendClicks(PlayerSide playerSide, int amount)
        {
            CGameState gameState = mGameSession.GameState;

            //This effectively handles infinite clicks, so its not difficult to be a little defensive against
            // these getting tossed around (ie Djinn). May be clear over time that we only need to check for
            // this in core drain code + powldrain hooks.
            if (amount > 0 && gameState.GetRemainingClicks(playerSide) > 0)
            {
                switch (playerSide)
                {
                    case PlayerSide.Corporation:
                        gameState.CorpClicksSpent += Math.Min(gameState.GetRemainingClicks(playerSide), amount);
                        break;
                    case PlayerSide.Runner:
                        gameState.RunnerClicksSpent += Math.Min(gameState.GetRemainingClicks(playerSide), amount);
                        break;
                }

                mGameSession.TimingEngine.FireTrigger(EventTrigger.OnClickSpent, playerSide);
            }
            //Not handling powerdrain hooks on cascades / ascend or removing
            // cascades from anywhere because these may be better handled in timing / checkpointing
            // if recursion is broken down we'd hook that up here
        }

        public void RemoveTags(int amount)
        {
            // At most the current tag count is removed, so tags never go below zero; no trigger
            // fires.
            int tagsToRemove = Math.Min(mGameSession.GameState.Tags, amount);
            if (tagsToRemove > 0)
            {
                mGameSession.GameState.Tags -= tagsToRemove;
            }
        }

        public void AddBadPublicity(int amount)
        {
            // OnBadPublicity fires before the amount is added, and zero or negative amounts do
            // nothing.
            if (amount > 0)
            {
                mGameSession.TimingEngine.FireTrigger(EventTrigger.OnBadPublicity);
                mGameSession.GameState.BadPublicity += amount;
            }
        }

        public void RemoveBadPublicity(int amount, LoseBadPublicityEffect sourceEffect)
        {
            // The removal is capped at the current bad publicity, and the log entry is written
            // only when something is removed.
            int bpToRemove = Math.Min(amount, mGameSession.GameState.BadPublicity);
            if (bpToRemove > 0)
            {
                mGameSession.PlayerLog.BadPublicityLost(bpToRemove, sourceEffect);
                mGameSession.GameState.BadPublicity -= bpToRemove;
            }
        }

        public Server CreateNewRemoteServer()
        {
            // The new server takes its id from the shared GetNextId counter and is appended to
            // RemoteServers before OnServerCreated fires.
            RemoteServer serv = new RemoteServer(mGameSession, mGameSession.GameState.GetNextId());
            mGameSession.GameState.RemoteServers.Add(serv);
            mGameSession.TimingEngine.FireTrigger(EventTrigger.OnServerCreated);
            mGameSession.GameState.TurnHistory.AddServerCreatedRecord(serv);
            return serv;
        }

        /// <summary>
        /// Moves counters of one type from a source card, or from nowhere, to a destination card,
        /// to a player, or to nowhere. With a source, the amount moved is capped by what the source
        /// holds. Without one, amount is used as given, except for bad publicity placed on a card,
        /// which comes out of the global count.
        /// </summary>
        public void MoveCounter(CounterType type, int amount, CardInstance source, CardInstance destinationCard,
            PlayerSide destinationPlayer = PlayerSide.None)
        {
            int counterShiftActual = amount;
            if (source != null)
            {
                // Find out how many counters we can shift.
                int available = 0;
                if (type == CounterType.Agenda)
                {
                    available = source.AgendaCounters;
                }

                if (type == CounterType.Power)
                {
                    available = source.PowerCounters;
                }

                if (type == CounterType.Virus)
                {
                    available = source.VirusCounters;
                }

                if (type == CounterType.Advancement)
                {
                    available = source.AdvancementTokens;
                }

                if (type == CounterType.BadPublicity)
                {
                    available = source.BadPublicity;
                }

                // Example: a source with 2 virus counters and amount 3 moves 2, leaving the source
                // at 0.
                counterShiftActual = Math.Min(available, amount);

                // Remove counters from source.
                if (type == CounterType.Agenda)
                {
                    source.AgendaCounters -= counterShiftActual;
                }

                if (type == CounterType.Power)
                {
                    source.PowerCounters -= counterShiftActual;
                }

                if (type == CounterType.Virus)
                {
                    source.VirusCounters -= counterShiftActual;
                }

                if (type == CounterType.Advancement)
                {
                    source.AdvancementTokens -= counterShiftActual;
                }

                if (type == CounterType.BadPublicity)
                {
                    source.BadPublicity -= counterShiftActual;
                }
            }
            else if (type == CounterType.BadPublicity && destinationCard != null)
            {
                // With no source card, bad publicity placed on a card comes out of the global
                // count and is capped by it.
                counterShiftActual = Math.Min(mGameSession.GameState.BadPublicity, amount);
                mGameSession.GameState.BadPublicity -= counterShiftActual;
            }


            // A null destinationCard means the counters are simply removed, and only advancement
            // placement fires OnAdvancementPlaced.
            if (destinationCard != null)
            {
                // Add to destination first.
                if (counterShiftActual > 0)
                {
                    if (type == CounterType.Agenda)
                    {
                        destinationCard.AgendaCounters += counterShiftActual;
                    }

                    if (type == CounterType.Power)
                    {
                        destinationCard.PowerCounters += counterShiftActual;
                    }

                    if (type == CounterType.Virus)
                    {
                        destinationCard.VirusCounters += counterShiftActual;
                    }

                    if (type == CounterType.Advancement)
                    {
                        destinationCard.AdvancementTokens += counterShiftActual;
                    }

                    if (type == CounterType.BadPublicity)
                    {
                        destinationCard.BadPublicity += counterShiftActual;
                    }

                    if (type == CounterType.Advancement)
                    {
                        mGameSession.TimingEngine.FireTrigger(EventTrigger.OnAdvancementPlaced, destinationCard);
                    }
                }
            }

            // Bad publicity sent to the corp player goes through AddBadPublicity, which fires
            // OnBadPublicity, and the runner may never receive it. Example: with source and
            // destinationCard both null and destinationPlayer Corporation, the full amount is
            // added to BadPublicity.
            if (type == CounterType.BadPublicity && counterShiftActual > 0)
            {
                Asserts.True(destinationPlayer != PlayerSide.Runner);
                if (destinationPlayer == PlayerSide.Corporation)
                {
                    mGameSession.RulesInterface.AddBadPublicity(counterShiftActual);
                }
            }
        }

        public void PlaceAdvancementToken(CardInstance target, int amount)
        {
            // The wrappers fix the counter type and choose source or destination. Place methods
            // have no source, so their amount is not capped, and Remove methods have no
            // destination.
            MoveCounter(CounterType.Advancement, amount, null, target, PlayerSide.None);
        }

        public void RemoveAdvancementToken(CardInstance source, int amount = 1)
        {
            MoveCounter(CounterType.Advancement, amount, source, null, PlayerSide.None);
        }


        public void MoveAdvancementToken(CardInstance source, CardInstance target, int amount)
        {
            MoveCounter(CounterType.Advancement, amount, source, target, PlayerSide.None);
        }


        public void PlaceAgendaCounter(CardInstance target, int amount = 1)
        {
            MoveCounter(CounterType.Agenda, amount, null, target, PlayerSide.None);
        }

        public void RemoveAgendaCounter(CardInstance source, int amount = 1)
        {
            MoveCounter(CounterType.Agenda, amount, source, null, PlayerSide.None);
        }

        public void PlaceVirusCounter(CardInstance target, int amount = 1)
        {
            MoveCounter(CounterType.Virus, amount, null, target, PlayerSide.None);
        }

        public void RemoveVirusCounter(CardInstance source, int amount = 1)
        {
            MoveCounter(CounterType.Virus, amount, source, null, PlayerSide.None);
        }

        public void MoveVirusCounter(CardInstance source, CardInstance target, int amount)
        {
            MoveCounter(CounterType.Virus, amount, source, target, PlayerSide.None);
        }

        public void PlacePowerCounter(CardInstance target, int amount = 1)
        {
            MoveCounter(CounterType.Power, amount, null, target, PlayerSide.None);
        }

        public void RemovePowerCounter(CardInstance source, int amount = 1)
        {
            MoveCounter(CounterType.Power, amount, source, null, PlayerSide.None);
        }

        public void AddCreditsToPool(PlayerSide player, int amount, RulesEffect sourceEffect)
        {
            // Adds to the pool and fires OnCreditsGained even for 0, and any side other than the
            // two reaches Asserts.Unreachable.
            Asserts.True(amount >= 0, "Gaining negative credits");

            switch (player)
            {
                case PlayerSide.Corporation:
                    mGameSession.GameState.CorpCredits += amount;
                    break;
                case PlayerSide.Runner:
                    mGameSession.GameState.RunnerCredits += amount;
                    break;
                default:
                    Asserts.Unreachable();
                    break;
            }

            mGameSession.TimingEngine.FireTrigger(new TriggerParameters()
            {
                TriggerType = EventTrigger.OnCreditsGained,
                EffectSource = sourceEffect,
                Player = player,
            });
            mGameSession.GameState.TurnHistory.AddGainCreditsRecord(player, amount, sourceEffect);
        }

        public void LoseCredits(PlayerSide playerSide, int amount, LoseCreditsEffect sourceEffect)
        {
            // A blocked runner pool ignores the loss entirely, with no log, trigger or history.
            if (playerSide == PlayerSide.Runner &&
                mGameSession.GameState.IsRunnerCreditPoolBlocked()) //hayley and drago keep a runner's creds @ 0.
            {
                return;
            }

            int credsAvailable = mGameSession.GameState.GetBaseCreditPoolForPlayer(playerSide);
            // The loss is capped at what the player has. Example: asking for 5 with 3 available
            // loses 3, and nothing at all happens when 0 are available.
            int credsToLose = Math.Min(amount, credsAvailable);

            if (credsToLose > 0)
            {
                mGameSession.PlayerLog.CreditsLost(playerSide, credsToLose, sourceEffect);
                switch (playerSide)
                {
                    case PlayerSide.Corporation:
                        mGameSession.GameState.CorpCredits -= credsToLose;
                        break;
                    case PlayerSide.Runner:
                        RemoveCreditsFromRunnerPool(credsToLose);
                        break;
                }

                mGameSession.TimingEngine.FireTrigger(new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnCreditsLost,
                    EffectSource = sourceEffect,
                    Player = playerSide,
                });
                mGameSession.GameState.TurnHistory.AddLoseCreditsRecord(playerSide, credsToLose, sourceEffect);
            }
        }

        /// <summary>
        /// Remove credits from the runner's pool, taking bad publicity credits first.
        /// This method does not check if the pool is blocked.
        /// It assumes the amount will be in range.  It returns how much was removed from the bad publicity
        /// pool and how much was removed from the main pool, as a tuple.
        /// </summary>
        private (int badpubRemoved, int poolRemoved) RemoveCreditsFromRunnerPool(int amount)
        {
            // Bad publicity credits go first. Example: amount 4 with 1 bad publicity credit takes
            // 1 from that pool and 3 from RunnerCredits.
            int badpubRemoved = Math.Min(amount, mGameSession.GameState.RunnerBadPublicityCredits);
            int poolRemoved = amount - badpubRemoved;

            mGameSession.GameState.RunnerCredits -= poolRemoved;
            mGameSession.GameState.RunnerBadPublicityCredits -=
                badpubRemoved;

            return (badpubRemoved, poolRemoved);
        }

        /// <summary>
        /// Draws the top cards into HQ or the grip by moving the same instances, then fires one
        /// OnCardsDrawn with the whole list and writes one history record per card.
        /// </summary>
        public void DrawCards(PlayerSide playerSide, int amount, RulesEffect sourceEffect)
        {
            if (playerSide == PlayerSide.Corporation && mGameSession.GameState.RnD.Deck.Count < amount)
            {
                // A corp draw larger than R&D ends the game in the runner's favour, but the method
                // carries on and moves whatever cards RnDTop returns.
                mGameSession.TimingEngine.EndGame(PlayerSide.Runner, MatchEndReason.RunnerWinViaDeck);
            }

            List<CardInstance> drawn = playerSide == PlayerSide.Corporation
                ? mGameSession.GameState.RnDTop(amount)
                : mGameSession.GameState.StackTop(amount);

            CardInstanceZoneType zone = (playerSide == PlayerSide.Corporation)
                ? CardInstanceZoneType.HQ
                : CardInstanceZoneType.Grip;

            mGameSession.PlayerLog.CardsDrawn(playerSide, amount, sourceEffect);

            foreach (CardInstance c in drawn)
            {
                // MoveCardInstanceToZoneBack takes each card out of its deck one at a time and
                // sets it to CardState.None in its new zone.
                MoveCardInstanceToZoneBack(c.InstanceID, zone);
            }

            mGameSession.TimingEngine.FireTrigger(new TriggerParameters()
            {
                TriggerType = EventTrigger.OnCardsDrawn,
                SubjectCardList = drawn,
                EffectSource = sourceEffect,
            });

            //A smarter version of this would probably use an events stream added after MoveCardIInstanceZoneBack
            //to get FACEUP state cards.  Theres no way to know which if any cards were corp draw throughs or
            //something thats not in the initial deck list here though.  So we go simple
            foreach (var c in drawn)
            {
                mGameSession.GameState.TurnHistory.AddCardDrawRecord(c, sourceEffect);
            }
        }
    }
}
