/*
 * Keeps a timestamped log of game events and answers rule queries over it. Each History method
 * builds one record subclass, stamps it through AddHistoricalRecord with the game state's next
 * timestamp and appends it. Many of them also add the same record object to the resolution history
 * of the ability activation that caused it. Slice cuts a timestamp window into a new History, so
 * the query helpers (Any, CountWhere, SuccessfulRun, damage totals) can be asked about just that
 * window. Convert copies the whole log into another game state: each record is shallow-cloned, and
 * its PostConvert override remaps object references through the ConversionContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Netrunner.Engine
{
    /// <summary>
    /// Base of every log entry. Timestamp stays at its default of zero until AddHistoricalRecord
    /// sets it, and it is the value Slice and AddAllSubroutinesBrokenRecord compare to place
    /// records in time.
    /// </summary>
    public class HistoricalRecord
    {
        public ulong Timestamp;

        public HistoricalRecord Convert(ConversionContext context)
        {
            // MemberwiseClone is a shallow copy, so value fields such as Timestamp, ints, bools
            // and enums arrive already correct. Reference fields still point at the source game's
            // objects until PostConvert replaces them.
            var converted = (HistoricalRecord)MemberwiseClone();
            // PostConvert runs on the source record (this), so overrides read their own fields and
            // write the remapped values onto the clone.
            PostConvert(converted, context);
            return converted;
        }

        /// <summary>
        /// The empty base version suits records that hold only value fields, or references that
        /// both logs may share.
        /// </summary>
        protected virtual void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
        }
    }

    public class History
    {
        /// <summary>
        /// Records are kept in the order they were added. Last and LastOrDefault in the queries
        /// rely on this order to mean "most recent".
        /// </summary>
        private List<HistoricalRecord> mRecords = new List<HistoricalRecord>();
        /// <summary>
        /// Supplies every timestamp this log hands out; histories produced by Slice share it.
        /// </summary>
        private CGameState mGameState;

        public History(CGameState gameState)
        {
            mGameState = gameState;
        }

        /// <summary>
        /// The copy is bound to context.GameState, so records added to it later are stamped by the
        /// target game state. Converted records keep their original timestamps and order.
        /// </summary>
        public History Convert(ConversionContext context)
        {
            History converted = new History(context.GameState);
            foreach (var record in mRecords)
            {
                converted.mRecords.Add(record.Convert(context));
            }

            return converted;
        }

        /// <summary>
        /// Logs an install and, when the install came from an ability activation that has a
        /// resolution history, logs it there too.
        /// </summary>
        public void AddInstallRecord(CardInstance installedCard, Server targetServer, AbilityActivation abilityActivationSource)
        {
            var record = new InstallRecord
            {
                InstalledCard = installedCard, TargetServer = targetServer, AbilityActivationSource = abilityActivationSource
            };
            
            AddHistoricalRecord(record);

            // The same record object, not a copy, goes into the activation's ResolutionHistory.
            // Because AddHistoricalRecord stamps the object on each call, this second call
            // overwrites the Timestamp set just above, so the record ends up with the resolution
            // history's stamp.
            if (abilityActivationSource != null && abilityActivationSource.Data?.ResolutionHistory != null)
            {
                abilityActivationSource.Data.ResolutionHistory.AddHistoricalRecord(record);
            }
        }

        public void AddRezRecord(CardInstance rezzedCard)
        {
            AddHistoricalRecord(new RezRecord
            {
                RezzedCard = rezzedCard
            });
        }

        public void AddDerezRecord(CardInstance derezzedCard)
        {
            AddHistoricalRecord(new DerezRecord
            {
               DerezzedCard = derezzedCard
            });
        }

        /// <summary>
        /// Logs an advancement. abilityActivationSource is used only to mirror the record and is
        /// not stored in it.
        /// </summary>
        public void AddAdvanceRecord(CardInstance advancedCard, AbilityActivation abilityActivationSource)
        {
            var record = new AdvanceRecord
            {
                AdvancedCard = advancedCard
            };
            
            AddHistoricalRecord(record);

            // As with installs, mirroring runs second, so the shared record keeps the timestamp
            // from the resolution history.
            if (abilityActivationSource != null && abilityActivationSource.Data?.ResolutionHistory != null)
            {
                abilityActivationSource.Data.ResolutionHistory.AddHistoricalRecord(record);
            }
        }

        public void AddEventOpRecord(CardInfo eventOpCardInfo)
        {
            AddHistoricalRecord(new EventOpRecord
            {
                EventOpCardInfo = eventOpCardInfo
            });
        }

        /// <summary>
        /// effect is dereferenced without a null check, so callers must pass a non-null effect.
        /// After that, a missing ability source, data or resolution history simply skips the
        /// mirroring.
        /// </summary>
        public void AddTokenRecord(CounterType tokenType, CardInstance destination, CardInstance source, RulesEffect effect)
        {
            var record = new TokenRecord
            {
                Destination = destination,
                Effect = effect,
                Source = source,
                TokenType = tokenType
            };
            
            AddHistoricalRecord(record);
            
            effect.AbilitySource?.Data?.ResolutionHistory?.AddHistoricalRecord(record);
        }

        public void AddPurgeVirusRecord()
        {
            AddHistoricalRecord(new PurgeVirusRecord());
        }

        /// <summary>
        /// run is dereferenced directly and must not be null. InitialTarget keeps the server chosen
        /// at the start, which later records may differ from.
        /// </summary>
        public void AddRunStartRecord(Run run, Server initialTarget)
        {
            var record = new RunStartRecord
            {
                Run = run,
                InitialTarget = initialTarget
            };
            
            AddHistoricalRecord(record);
            
            run.AbilitySource?.Data?.ResolutionHistory?.AddHistoricalRecord(record);
        }
        
        /// <summary>
        /// Logs a change of success state in the middle of a run. The run queries below look only
        /// at RunEndRecord, not at these records.
        /// </summary>
        public void AddRunSuccessStateRecord(Run run, Server targetWhenStateChanged, RunSuccessState successState)
        {
            AddHistoricalRecord(new RunSuccessStateRecord
            {
                Run = run,
                TargetWhenStateChanged = targetWhenStateChanged,
                SuccessState = successState
            });
        }

        public void AddRunEndRecord(Run run, Server finalTarget, RunSuccessState successState)
        {
            AddHistoricalRecord(new RunEndRecord
            {
                Run = run,
                FinalTarget = finalTarget,
                SuccessState = successState
            });
        }

        /// <summary>
        /// sourceEffect may be null; in that case the record is stored only in this log and its
        /// Effect is null.
        /// </summary>
        public void AddRunEndPreventedRecord(RulesEffect sourceEffect)
        {
            var record = new RunEndPreventedRecord
            {
                Effect = sourceEffect
            };
            
            AddHistoricalRecord(record);
            
            sourceEffect?.AbilitySource?.Data?.ResolutionHistory?.AddHistoricalRecord(record);
        }

        public void AddServerApproachedRecord(Run run, Server server)
        {
            AddHistoricalRecord(new ServerApproachedRecord
            {
                Run = run,
                Server = server
            });
        }

        /// <summary>
        /// Attempted and successful amounts are stored separately, so the TotalXAttempted and
        /// TotalXTaken queries can tell what was dealt from what landed. cardsTrashed is stored as
        /// the caller's list object.
        /// </summary>
        public void AddDamageRecord(DamageType type,
            int amountAttempted,
            int amountSuccessful,
            RulesEffect source,
            List<CardInstance> cardsTrashed)
        {
            var record = new DamageRecord
            {
                Type = type,
                AmountAttempted = amountAttempted,
                AmountSuccessful = amountSuccessful,
                Source = source,
                CardsTrashed = cardsTrashed
            };

            AddHistoricalRecord(record);

            source?.AbilitySource?.Data?.ResolutionHistory?.AddHistoricalRecord(record);
        }

        public void AddCardDrawRecord(CardInstance card, RulesEffect effect)
        {
            var record = new CardDrawRecord
            {
                Card = card,
                Effect = effect
            };
            
            AddHistoricalRecord(record);
            
            effect?.AbilitySource?.Data?.ResolutionHistory?.AddHistoricalRecord(record);
        }

        /// <summary>
        /// Logs a discard of the kind named by this method. Nothing else is stored apart from the
        /// card.
        /// </summary>
        public void AddDiscardEOTRecord(CardInstance card)
        {
            var record = new DiscardEOTRecord
            {
                Card = card
            };
            
            AddHistoricalRecord(record);
        }
        
        /// <summary>
        /// Keeps both the card before the move and the instance now in the score pile, since the
        /// two are separate CardInstance objects.
        /// </summary>
        public void AddAgendaStolenRecord(CardInstance originalCard, CardInstance cardInScorePile, RulesEffect effect)
        {
            AddHistoricalRecord(new AgendaStolenRecord
            {
                OriginalCard = originalCard,
                CardInScorePile = cardInScorePile,
                Effect = effect
            });
        }
        
        public void AddAgendaScoredRecord(CardInstance originalCard, CardInstance cardInScorePile, RulesEffect effect)
        {
            AddHistoricalRecord(new AgendaScoredRecord
            {
                OriginalCard = originalCard,
                CardInScorePile = cardInScorePile,
                Effect = effect
            });
        }

        public void AddForfeitRecord(CardInstance agenda, AbilityActivation abilitySource)
        {
            AddHistoricalRecord(new ForfeitRecord
            {
                Agenda = agenda,
                AbilityActivationSource = abilitySource
            });
        }

        public void AddIceEncounteredRecord(CardInstance ice, Encounter encounter)
        {
            AddHistoricalRecord(new IceEncounteredRecord
            {
                Encounter = encounter
            });
        }

        /// <summary>
        /// WasRezzed and Server are read now, so later rezzing, derezzing or moving the ice does
        /// not change what the record reports. ice must not be null.
        /// </summary>
        public void AddIcePassedRecord(CardInstance ice)
        {
            AddHistoricalRecord(new IcePassedRecord
            {
                Ice = ice,
                WasRezzed = ice.IsRezzed,
                Server = ice.Server
            });
        }

        public void AddServerCreatedRecord(Server server)
        {
            AddHistoricalRecord(new ServerCreatedRecord
            {
                Server = server
            });
        }

        public void AddSubroutineBreakRecord(CardInstance ice, RulesEffect effect, int index)
        {
            AddHistoricalRecord(new SubroutineBrokenRecord
            {
                Ice = ice,
                Effect = effect,
                Index = index
            });
        }

        /// <summary>
        /// Builds a summary record that lists the effects used to break subroutines during the
        /// current encounter.
        /// </summary>
        public void AddAllSubroutinesBrokenRecord(CardInstance ice)
        {
            var effects = new List<RulesEffect>();
            // Keeps only SubroutineBrokenRecords stamped strictly after the latest
            // IceEncounteredRecord, whichever ice they name. For example, with an encounter at 10
            // and breaks stamped 8 and 12, only the effect from 12 is gathered. Last() throws if a
            // SubroutineBrokenRecord exists with no IceEncounteredRecord in the log; with no break
            // records, the short-circuit means it is never evaluated.
            foreach (HistoricalRecord record in mRecords)
            {
                //this record is not relevant
                if (!(record is SubroutineBrokenRecord) ||
                    record.Timestamp <= mRecords.OfType<IceEncounteredRecord>().Last().Timestamp)
                    continue;

                effects.Add((record as SubroutineBrokenRecord).Effect);
            }

            // The last entry of the server's Ice list counts as outermost. Ice that is not on a
            // server gives false.
            var wasOutermost = ice.Server != null && ice == ice.Server.Ice.Last();
            
            AddHistoricalRecord(new AllSubroutinesBrokenRecord
            {
                Effects = effects,
                Ice = ice,
                WasOutermost = wasOutermost
            });
        }

        /// <summary>
        /// Index identifies which subroutine on the ice resolved. It is copied as a plain int on
        /// Convert.
        /// </summary>
        public void AddSubroutineResolvedRecord(CardInstance ice, Ability subroutine, int index)
        {
            AddHistoricalRecord(new SubroutineResolvedRecord
            {
                Ice = ice,
                Subroutine = subroutine,
                Index = index
            });
        }

        /// <summary>
        /// Keeps both the tag count that was intended and the count actually applied, so the two
        /// can be compared later.
        /// </summary>
        public void AddTagRecord(int expectedTags, int actualTags)
        {
            AddHistoricalRecord(new TagRecord
            {
                ExpectedTags = expectedTags,
                ActualTags = actualTags
            });
        }

        /// <summary>
        /// The record stores only the count. sourceEffect is used only to mirror the record into
        /// the source ability's resolution history.
        /// </summary>
        public void AddTagsRemovedRecord(int removedTags, RulesEffect sourceEffect)
        {
            var record = new TagsRemovedRecord
            {
                TagsRemoved = removedTags
            };
            
            AddHistoricalRecord(record);
            
            sourceEffect?.AbilitySource?.Data?.ResolutionHistory?.AddHistoricalRecord(record);
        }

        public void AddBadPublicityRecord(int expectedPublicity, int actualPublicity)
        {
            AddHistoricalRecord(new BadPublicityRecord
            {
                ExpectedBadPublicity = expectedPublicity,
                ActualBadPublicity = actualPublicity
            });
        }

        /// <summary>
        /// Here the resolution history is stamped first and this log second. The shared record
        /// therefore keeps this log's timestamp, the reverse of AddInstallRecord.
        /// </summary>
        public void AddTrashRecord(CardInstance cardTrashed, RulesEffect sourceEffect, AbilityActivation abilitySource, TrashReason reason)
        {
            var record = new TrashRecord
            {
                SourceEffect = sourceEffect,
                AbilityActivationSource = abilitySource,
                TrashedCard = cardTrashed,
                Reason = reason
            };

            if (abilitySource != null)
            {
                abilitySource.Data?.ResolutionHistory?.AddHistoricalRecord(record);
            }
            
            AddHistoricalRecord(record);
        }

        /// <summary>
        /// wasInstalled and run are captured at call time, so later changes to the card's location
        /// or the active run do not alter the record.
        /// </summary>
        public void AddAbilityUsedRecord(CardInstance cardWithAbility, Ability abilityUsed, bool wasInstalled, Run run)
        {
            AddHistoricalRecord(new AbilityUsedRecord
            {
               Card = cardWithAbility,
               AbilityUsed = abilityUsed,
               CardWasInstalled = wasInstalled,
               ActiveRunWhenUsed = run
            });
        }

        public void AddCardAccessedRecord(CardInstance cardAccessed)
        {
            AddHistoricalRecord(new CardAccessedRecord
            {
                CardAccessed = cardAccessed
            });
        }

        public void AddBreachRecord(Server breachedServer)
        {
            AddHistoricalRecord(new BreachRecord
            {
                BreachedServer = breachedServer
            });
        }

        /// <summary>
        /// Keeps both the card instance that left sourceZone and the new instance in
        /// destinationZone, since a move yields a separate CardInstance.
        /// </summary>
        public void AddCardMovedRecord(CardInstance originalCard,
            CardInstance newCardInZone,
            CardInstanceZoneType sourceZone,
            CardInstanceZoneType destinationZone, 
            RulesEffect sourceEffect)
        {
            var record = new CardMovedRecord
            {
                OriginalCard = originalCard,
                NewCardInZone = newCardInZone,
                SourceZone = sourceZone,
                DestinationZone = destinationZone,
                SourceEffect = sourceEffect
            };

            // Mirroring runs before the main append, so the shared record ends with this log's
            // timestamp.
            sourceEffect?.AbilitySource?.Data?.ResolutionHistory?.AddHistoricalRecord(record);
            
            AddHistoricalRecord(record);
        }

        /// <summary>
        /// Like AddCardMovedRecord, this mirrors first and appends here second; the same order
        /// holds for gains and exposes below.
        /// </summary>
        public void AddLoseCreditsRecord(PlayerSide player, int amountLost, RulesEffect sourceEffect)
        {
            var record = new LoseCreditsRecord
            {
                Player = player,
                AmountLost = amountLost,
                SourceEffect = sourceEffect
            };
            
            sourceEffect?.AbilitySource?.Data?.ResolutionHistory?.AddHistoricalRecord(record);
            
            AddHistoricalRecord(record);
        }
        
        public void AddGainCreditsRecord(PlayerSide player, int amountGained, RulesEffect sourceEffect)
        {
            var record = new GainCreditsRecord
            {
                Player = player,
                AmountGained = amountGained,
                SourceEffect = sourceEffect
            };
            
            sourceEffect?.AbilitySource?.Data?.ResolutionHistory?.AddHistoricalRecord(record);
            
            AddHistoricalRecord(record);
        }

        public void AddExposeRecord(List<CardInstance> exposedCards, RulesEffect sourceEffect)
        {
            var record = new ExposeRecord
            {
                ExposedCards = exposedCards,
                SourceEffect = sourceEffect
            };
            
            sourceEffect?.AbilitySource?.Data?.ResolutionHistory?.AddHistoricalRecord(record);
            
            AddHistoricalRecord(record);
        }
        
        /// <summary>
        /// Not mirrored into any resolution history. The source is a card rather than a rules
        /// effect.
        /// </summary>
        public void AddSpendCreditsRecord(PlayerSide playerSide, int numCredits, CardInstance source)
        {
            var record = new SpendCreditsRecord
            {
                Side = playerSide,
                NumCredits = numCredits,
                Source = source
            };
            
            AddHistoricalRecord(record);
        }

        public void AddActionTakenRecord(AvailableAction actionTaken)
        {
            var record = new ActionTakenRecord()
            {
                ActionTaken = actionTaken,
            };

            AddHistoricalRecord(record);
        }
        
        /// <summary>
        /// Carries no data of its own; its timestamp alone marks where it falls in the log.
        /// </summary>
        public void AddActionFinishedRecord()
        {
            var record = new ActionFinishedRecord();

            AddHistoricalRecord(record);
        }

        public void AddCardsRevealedRecord(PlayerSide instigator, List<CardInstance> cardsRevealed, RulesEffect sourceEffect)
        {
            var record = new CardsRevealedRecord
            {
                Instigator = instigator,
                SourceEffect = sourceEffect,
                RevealedCards = cardsRevealed
            };
            
            AddHistoricalRecord(record);
            

            // These explicit null checks do the same job as the ?. chains elsewhere. They run
            // after the main append, so the resolution history's stamp is the one the record
            // keeps.
            if (sourceEffect != null && sourceEffect.AbilitySource != null && sourceEffect.AbilitySource.Data != null
                && sourceEffect.AbilitySource.Data.ResolutionHistory != null)
                sourceEffect.AbilitySource.Data.ResolutionHistory.AddHistoricalRecord(record);
        }

        /// <summary>
        /// Private, yet it is also called on other History instances (resolution histories), which
        /// C# allows within the same class. Each call overwrites record.Timestamp, so a record in
        /// two logs carries only the stamp from its latest call.
        /// </summary>
        private void AddHistoricalRecord(HistoricalRecord record)
        {
            record.Timestamp = mGameState.GetNextTimestamp();
            mRecords.Add(record);
        }

        // Query History
        public History Slice(ulong startTimestamp, ulong? endTimestamp = null)
        {
            // Both bounds are inclusive, and a null end leaves the window open. For example, start
            // 5 and end 9 keep stamps 5 to 9; start 5 with no end keeps 5 onward. The slice gets a
            // new list holding the same record objects and shares mGameState.
            return new History(mGameState)
            {
                mRecords = mRecords.Where(r => r.Timestamp >= startTimestamp && (!endTimestamp.HasValue || r.Timestamp <= endTimestamp.Value)).ToList()
            };
        }

        /// <summary>
        /// "is T" matches subclasses of T as well, and the same holds for every typed query below.
        /// </summary>
        public bool Any<T>() where T : HistoricalRecord
        {
            return mRecords.Any(hr => hr is T);
        }

        /// <summary>
        /// The predicate only ever sees records already known to be T, so the cast inside cannot
        /// fail.
        /// </summary>
        public bool Any<T>(Func<T, bool> predicate) where T : HistoricalRecord
        {
            return mRecords.Any(hr => hr is T && predicate((T)hr));
        }
        
        public bool None<T>() where T : HistoricalRecord
        {
            return !mRecords.Any(hr => hr is T);
        }

        public bool None<T>(Func<T, bool> predicate) where T : HistoricalRecord
        {
            return !mRecords.Any(hr => hr is T && predicate((T)hr));
        }

        /// <summary>
        /// Counts records of every type in this log or slice.
        /// </summary>
        public int Count => mRecords.Count;

        public int CountWhere<T>(Func<T, bool> predicate) where T : HistoricalRecord
        {
            return mRecords.Count(hr => hr is T && predicate((T)hr));
        }
        
        public int CountWhere<T>() where T : HistoricalRecord
        {
            return mRecords.Count(hr => hr is T);
        }

        /// <summary>
        /// Returns a new list, empty when nothing matches, so callers may change it without
        /// touching the log.
        /// </summary>
        public List<T> Where<T>(Func<T, bool> predicate) where T : HistoricalRecord
        {
            return mRecords.Where(hr => hr is T).Cast<T>().Where(typedHr => predicate(typedHr)).ToList();
        }

        public List<T> OfType<T>() where T : HistoricalRecord
        {
            return mRecords.Where(hr => hr is T).Cast<T>().ToList();
        }

        /// <summary>
        /// Returns the most recently added T, or null when none exists.
        /// </summary>
        public T LastOfTypeOrNull<T>() where T : HistoricalRecord
        {
            return mRecords.Where(hr => hr is T).Cast<T>().LastOrDefault();
        }

        /// <summary>
        /// Gives the same result as LastOfTypeOrNull&lt;RunStartRecord&gt;, but builds the full
        /// filtered list first.
        /// </summary>
        public RunStartRecord GetMostRecentRunStart()
        {
            return OfType<RunStartRecord>().LastOrDefault();
        }
        
        // Here lie the goodies!
        // Current Run
        public bool Run()
        {
            // True when any run started within this history, which is most useful on a Slice.
            return Any<RunStartRecord>();
        }
        
        // Central Or Remote Runs
        public bool CentralRun()
        {
            // Checks where runs started (InitialTarget), not where they ended.
            return Any<RunStartRecord>(r => r.InitialTarget is CentralServer);
        }
        
        // Successful Run
        public bool SuccessfulRun()
        {
            // Decided by RunEndRecord alone; a run with no end record yet does not count here.
            return Any<RunEndRecord>(r => r.SuccessState == RunSuccessState.Successful);
        }
        
        // Unsuccessful Run
        public bool UnsuccessfulRun()
        {
            return Any<RunEndRecord>(r => r.SuccessState == RunSuccessState.Unsuccessful);
        }
        
        // Successful HQ Run
        public bool SuccessfulHQRun()
        {
            // Uses FinalTarget, so a run that started on another server but ended successfully on
            // HQ counts.
            return Any<RunEndRecord>(r => r.SuccessState == RunSuccessState.Successful && r.FinalTarget is HQ);
        }
        
        // Successful RnD Run
        public bool SuccessfulRnDRun()
        {
            return Any<RunEndRecord>(r => r.SuccessState == RunSuccessState.Successful && r.FinalTarget is RnD);
        }
        
        // Successful Archives Run
        public bool SuccessfulArchivesRun()
        {
            return Any<RunEndRecord>(r => r.SuccessState == RunSuccessState.Successful && r.FinalTarget is Archives);
        }
        
        // Successful Central Run
        public bool SuccessfulCentralRun()
        {
            // Matches any FinalTarget whose runtime type is CentralServer or a type derived from
            // it.
            return Any<RunEndRecord>(r => r.SuccessState == RunSuccessState.Successful && r.FinalTarget is CentralServer);
        }
        
        // Successful Run On Specific Server
        public bool SuccessfulRunOn(Server server)
        {
            // Compares the recorded server with the given one using ==, so the caller must pass
            // the server object from this same game state.
            return Any<RunEndRecord>(r => r.SuccessState == RunSuccessState.Successful && r.FinalTarget == server);
        }
        
        // Damage
        public int TotalMeatDamageAttempted()
        {
            // Sums AmountAttempted over meat damage records; an empty history gives 0.
            return Where<DamageRecord>(dr => dr.Type == DamageType.Meat).Sum(dr => dr.AmountAttempted);
        }
        
        public int TotalNetDamageAttempted()
        {
            return Where<DamageRecord>(dr => dr.Type == DamageType.Net).Sum(dr => dr.AmountAttempted);
        }
        
        public int TotalCoreDamageAttempted()
        {
            return Where<DamageRecord>(dr => dr.Type == DamageType.Core).Sum(dr => dr.AmountAttempted);
        }
        
        /// <summary>
        /// Sums AmountSuccessful instead, giving what actually landed rather than what was
        /// attempted.
        /// </summary>
        public int TotalMeatDamageTaken()
        {
            return Where<DamageRecord>(dr => dr.Type == DamageType.Meat).Sum(dr => dr.AmountSuccessful);
        }
        
        public int TotalNetDamageTaken()
        {
            return Where<DamageRecord>(dr => dr.Type == DamageType.Net).Sum(dr => dr.AmountSuccessful);
        }
        
        public int TotalCoreDamageTaken()
        {
            return Where<DamageRecord>(dr => dr.Type == DamageType.Core).Sum(dr => dr.AmountSuccessful);
        }
    }

    /// <summary>
    /// Remaps all three references on Convert. A null AbilityActivationSource is passed to
    /// GetAbilityActivation as it stands.
    /// </summary>
    public class InstallRecord : HistoricalRecord
    {
        public CardInstance InstalledCard;
        public Server TargetServer;
        public AbilityActivation AbilityActivationSource;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            InstallRecord converted_ = (InstallRecord)converted;
            converted_.InstalledCard = context.GetCardInstance(InstalledCard);
            converted_.TargetServer = context.GetServer<Server>(TargetServer);
            converted_.AbilityActivationSource = context.GetAbilityActivation(AbilityActivationSource);
        }
    }

    public class RezRecord : HistoricalRecord
    {
        public CardInstance RezzedCard;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            ((RezRecord)converted).RezzedCard = context.GetCardInstance(RezzedCard);
        }
    }

    public class DerezRecord : HistoricalRecord
    {
        public CardInstance DerezzedCard;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            ((DerezRecord)converted).DerezzedCard = context.GetCardInstance(DerezzedCard);
        }
    }

    public class AdvanceRecord : HistoricalRecord
    {
        public CardInstance AdvancedCard;
        
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            ((AdvanceRecord) converted).AdvancedCard = context.GetCardInstance(AdvancedCard);
        }
    }

    /// <summary>
    /// TokenType is a value carried over by the clone; only the two cards and the effect need
    /// remapping.
    /// </summary>
    public class TokenRecord : HistoricalRecord
    {
        public CounterType TokenType;
        public CardInstance Destination;
        public CardInstance Source;
        public RulesEffect Effect;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            var record = (TokenRecord)converted;
            record.Destination = context.GetCardInstance(Destination);
            record.Source = context.GetCardInstance(Source);
            record.Effect = context.GetRulesEffect(Effect);
        }
    }

    /// <summary>
    /// Holds nothing beyond its timestamp, so the base PostConvert is enough.
    /// </summary>
    public class PurgeVirusRecord : HistoricalRecord
    {
        
    }

    /// <summary>
    /// The run is remapped through GetRulesStateMachine, just as encounters are in
    /// IceEncounteredRecord.
    /// </summary>
    public class RunStartRecord : HistoricalRecord
    {
        public Run Run;
        public Server InitialTarget;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            RunStartRecord converted_ = (RunStartRecord)converted;
            converted_.Run = context.GetRulesStateMachine<Run>(Run);
            converted_.InitialTarget = context.GetServer<Server>(InitialTarget);
        }
    }
    
    /// <summary>
    /// SuccessState is a value copied by the clone, so only the server and the run are remapped.
    /// </summary>
    public class RunSuccessStateRecord : HistoricalRecord
    {
        public Server TargetWhenStateChanged;
        public RunSuccessState SuccessState;
        public Run Run;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            RunSuccessStateRecord converted_ = (RunSuccessStateRecord)converted;
            converted_.TargetWhenStateChanged = context.GetServer<Server>(TargetWhenStateChanged);
            converted_.Run = context.GetRulesStateMachine<Run>(Run);
        }
    }

    public class RunEndRecord : HistoricalRecord
    {
        public Server FinalTarget;
        public RunSuccessState SuccessState;
        public Run Run;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            RunEndRecord converted_ = (RunEndRecord)converted;
            converted_.FinalTarget = context.GetServer<Server>(FinalTarget);
            converted_.Run = context.GetRulesStateMachine<Run>(Run);
        }
    }

    public class RunEndPreventedRecord : HistoricalRecord
    {
        public RulesEffect Effect;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            ((RunEndPreventedRecord)converted).Effect = context.GetRulesEffect(Effect);
        }
    }
    
    public class ServerApproachedRecord : HistoricalRecord
    {
        public Server Server;
        public Run Run;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            ServerApproachedRecord converted_ = (ServerApproachedRecord)converted;
            converted_.Server = context.GetServer<Server>(Server);
            converted_.Run = context.GetRulesStateMachine<Run>(Run);
        }
    }

    /// <summary>
    /// CardsTrashed is replaced on Convert by the list returned from GetCardInstanceList, while the
    /// amounts and Type carry over from the clone.
    /// </summary>
    public class DamageRecord : HistoricalRecord
    {
        public DamageType Type;
        public int AmountAttempted;
        public int AmountSuccessful;
        public RulesEffect Source;
        public List<CardInstance> CardsTrashed;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            DamageRecord converted_ = (DamageRecord)converted;
            converted_.Source = context.GetRulesEffect(Source);
            converted_.CardsTrashed = context.GetCardInstanceList(CardsTrashed);
        }
    }

    public class CardDrawRecord : HistoricalRecord
    {
        public CardInstance Card;
        public RulesEffect Effect;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            CardDrawRecord converted_ = (CardDrawRecord)converted;
            converted_.Card = context.GetCardInstance(Card);
            converted_.Effect = context.GetRulesEffect(Effect);
        }
    }
    
    public class DiscardEOTRecord : HistoricalRecord
    {
        public CardInstance Card;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            DiscardEOTRecord converted_ = (DiscardEOTRecord)converted;
            converted_.Card = context.GetCardInstance(Card);
        }
    }
    
    /// <summary>
    /// OriginalCard and CardInScorePile are remapped separately because they are different
    /// instances.
    /// </summary>
    public class AgendaStolenRecord : HistoricalRecord
    {
        public CardInstance OriginalCard;
        public CardInstance CardInScorePile;
        public RulesEffect Effect;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            var converted_ = (AgendaStolenRecord)converted;
            converted_.OriginalCard = context.GetCardInstance(OriginalCard);
            converted_.CardInScorePile = context.GetCardInstance(CardInScorePile);
            converted_.Effect = context.GetRulesEffect(Effect);
        }
    }

    public class ForfeitRecord : HistoricalRecord
    {
        public CardInstance Agenda;
        public AbilityActivation AbilityActivationSource;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            ForfeitRecord converted_ = (ForfeitRecord)converted;
            converted_.Agenda = context.GetCardInstance(Agenda);
            converted_.AbilityActivationSource = context.GetAbilityActivation(AbilityActivationSource);
        }
    }
    
    public class AgendaScoredRecord : HistoricalRecord
    {
        public CardInstance OriginalCard;
        public CardInstance CardInScorePile;
        public RulesEffect Effect;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            AgendaScoredRecord converted_ = (AgendaScoredRecord)converted;
            converted_.OriginalCard = context.GetCardInstance(OriginalCard);
            converted_.CardInScorePile = context.GetCardInstance(CardInScorePile);
            converted_.Effect = context.GetRulesEffect(Effect);
        }
    }

    /// <summary>
    /// Has no PostConvert, so a converted copy refers to the same CardInfo object as the source.
    /// </summary>
    public class EventOpRecord : HistoricalRecord
    {
        public CardInfo EventOpCardInfo;
    }

    public class IceEncounteredRecord : HistoricalRecord
    {
        public Encounter Encounter;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            ((IceEncounteredRecord)converted).Encounter = context.GetRulesStateMachine<Encounter>(Encounter);
        }
    }

    public class IcePassedRecord : HistoricalRecord
    {
        public CardInstance Ice;
        public bool WasRezzed;
        public Server Server;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            var converted_ = (IcePassedRecord)converted;
            converted_.Ice = context.GetCardInstance(Ice);
            converted_.Server = context.GetServer<Server>(Server);
        }
    }

    public class ServerCreatedRecord : HistoricalRecord
    {
        public Server Server;
        
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            ((ServerCreatedRecord)converted).Server = context.GetServer<Server>(Server);
        }
    }

    public class SubroutineBrokenRecord : HistoricalRecord
    {
        public CardInstance Ice;
        public RulesEffect Effect;
        public int Index;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            var converted_ = (SubroutineBrokenRecord)converted;
            converted_.Ice = context.GetCardInstance(Ice);
            converted_.Effect = context.GetRulesEffect(Effect);
        }
    }

    /// <summary>
    /// WasOutermost is a bool fixed when the record was made and is copied as it stands; Ice and
    /// Effects are remapped.
    /// </summary>
    public class AllSubroutinesBrokenRecord : HistoricalRecord
    {
        public CardInstance Ice;
        public List<RulesEffect> Effects;
        public bool WasOutermost;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            var converted_ = (AllSubroutinesBrokenRecord) converted;
            converted_.Ice = context.GetCardInstance(Ice);
            converted_.Effects = context.GetRulesEffectList(Effects);
        }
    }

    /// <summary>
    /// Only Ice is remapped. Subroutine stays the same Ability reference in the converted record,
    /// and Index carries over with the clone.
    /// </summary>
    public class SubroutineResolvedRecord : HistoricalRecord
    {
        public CardInstance Ice;
        public Ability Subroutine;
        public int Index;

        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            ((SubroutineResolvedRecord)converted).Ice = context.GetCardInstance(Ice);
        }
    }

    /// <summary>
    /// Holds only values, so MemberwiseClone alone converts it.
    /// </summary>
    public class TagRecord : HistoricalRecord
    {
        public int ExpectedTags;
        public int ActualTags;
    }

    /// <summary>
    /// Keeps only the count; the effect that removed the tags is not stored on the record.
    /// </summary>
    public class TagsRemovedRecord : HistoricalRecord
    {
        public int TagsRemoved;
    }

    /// <summary>
    /// Like TagRecord, holds the intended and actual amounts as values, copied whole on Convert.
    /// </summary>
    public class BadPublicityRecord : HistoricalRecord
    {
        public int ExpectedBadPublicity;
        public int ActualBadPublicity;
    }
}
