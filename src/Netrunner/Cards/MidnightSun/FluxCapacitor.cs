using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards
{
    namespace MidnightSun
    {
        public class FluxCapacitor : CardRules
        {
            public override bool CanBeInstalledToHost(CardInstance target)
            {
                // Only ICE can host this card, and RequiresHost makes a host mandatory.
                return target.Info.Type == CardType.ICE;
            }
            public override void OnInstantiate()
            {
                this.RequiresHost = true;

                // The first time a subroutine on the host ice is broken during an encounter, you may charge.
                CardDefinitionUtilities.Instruction_ChargeUp(
                this.AddTriggeredAbility(EventTrigger.OnSubroutineBroken)
                    .Optional()
                    .TriggerCondition(data => (data.TriggerParameters.SubjectCard == data.SourceCard.HostParent) && !AlreadyUsed(data)));
            }

            private bool AlreadyUsed(AbilityInvocationData data)
            {
                // This assumes the host has an encounter record this turn, since Last throws
                // otherwise. Only breaks on the host after its latest encounter count.
                var thisEncounterRecord = data.GameState.TurnHistory.Where<IceEncounteredRecord>(r => r.Encounter.EncounteredIce == data.SourceCard.HostParent).Last();
                
                // Check if any subroutines were broken since the encounter started
                return data.GameState.TurnHistory.Any<SubroutineBrokenRecord>(r => (r.Timestamp > thisEncounterRecord.Timestamp) && (r.Ice == data.SourceCard.HostParent));
            }
        }

        public class K2CPTurbine : CardRules
        {
            public override void OnInstantiate()
            {
                // Icebreakers that are not AI get +2 strength
                this.AddStaticAbility(card =>
                    new ModifyCardStrengthState(data => ((data.CardToModify.GetFinalSubtypes().Contains(Subtype.Icebreaker)) && (!data.CardToModify.GetFinalSubtypes().Contains(Subtype.AI))) ? 2 : 0));
            }
        }

        public class Nga : CardRules
        {
            public override void OnInstantiate()
            {
                // 3 power counters are placed on install, and the card is trashed once they run
                // out.
                this.LoadCounters(EventTrigger.OnInstall, 3, CounterType.Power);
                this.WhenCountersEmpty_Trash(CounterType.Power);

                // After your first successful run each turn, you may spend 1 power counter to sabotage 1.
                CardDefinitionUtilities.Instruction_Sabotage(
                    CardDefinitionUtilities.Instruction_NestedCost(
                        this.AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                            .Optional()
                            .TriggerCondition(data => !data.GameState.TurnHistory.SuccessfulRun()),
                        data => Costs.ONE_POWER_COUNTER).IfPaid(), 1);
            }
        }

        public class Hush : CardRules
        {
            public override bool CanBeInstalledToHost(CardInstance target)
            {
                // Only ICE can host this card, and a host is mandatory.
                return target.Info.Type == CardType.ICE;
            }
            public override void OnInstantiate()
            {
                this.RequiresHost = true;

                // Host ice loses all abilities except its printed subroutines
                this.AddStaticAbility(card =>
                    new LoseAllAbilitiesExceptPrintedSubroutinesState(data => data.Candidate == data.CardSource.HostParent));

                // 1c: Host this card on another installed ICE
                CardDefinitionUtilities.Targets_RunnerPicksOneOf(
                this.AddPaidAbility(Costs.ONE_CLICK).Instruction(), data => data.GameState.GetInstalledCorpCards().Where(c => c.IsIce && c != data.SourceCard.HostParent))
                .Effects(data =>
                {
                  return new HostCardEffect(data.SourceCard, data.GetTarget(), true, CardState.None);
                  });
            }
        }

        public class WorldTree : CardRules
        {
            public override void OnInstantiate()
            {
                // The cost is trashing one rig card other than this one.
                Costs.EffectCost ecost = Costs.EffectCost.Trash(1, ecc => ecc.GameState.Rig.FindAll(ci => ci != ecc.SourceCard), "");

                // After your first successful run each turn, you may trash another installed card. If you do, you may install a card of the same type from your stack, paying 3 less.
                CardDefinitionUtilities.Instruction_NestedEffectCost(
                    this.AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                        .Optional()
                        .TriggerCondition(data => !data.GameState.TurnHistory.SuccessfulRun()), ecost)
                        .IfPaid().Instruction().ResolutionTimeActions(GenerateWorldTreeRTAs);
            }

            private AvailableAction[] GenerateWorldTreeRTAs(AbilityInvocationData data)
            {
                // Single expects exactly one trash record in this resolution and throws otherwise.
                var trashRecord = data.ResolutionHistory.OfType<TrashRecord>().Single();

                CardInstance trashedCard = trashRecord.TrashedCard;
                // The trashed card's type sets the filter: trashing hardware offers only hardware
                // from the stack.
                CardType typeToInstall = trashedCard.Info.Type;

                List<AvailableAction> resultList = new List<AvailableAction>();

                foreach (CardInstance ci in data.GameState.Stack.FindAll(ci => ci.Info.Type == typeToInstall))
                {
                    // Each install costs 3 less.
                    resultList.Add(new AvailableAction()
                    {
                        Type = PlayerActionType.InstallRunner,
                        Card1 = ci,
                        CreditCostModifier = -3
                    });
                }
                // A pass is always offered, so installing stays optional.
                resultList.Add(new AvailableAction()
                {
                    Type = PlayerActionType.PassPriority
                });

                return resultList.ToArray();
            }
        }

        public class AsmundPudlat : CardRules
        {
            public override void OnInstantiate()
            {
                // On-Install: Search your deck for 2 differently titled Virus or Weapon cards and host them on Asmund Pudlat.
                // They are face-up (that was not specified in the search function)
                CardDefinitionUtilities.Instruction_SearchDeck(
                    this.AddTriggeredAbility(EventTrigger.OnInstall),
                    2,
                    this.SearchFilter).Instruction().Effects(data => GenerateHostEffectsForChosenCards(data));

                // At the start of your turn, you may add a card hosted on Asmund Pudlat to your grip.
                // If no cards remain hosted, trash Asmund Pudlat.
                CardDefinitionUtilities.Targets_RunnerPicksOneOf(
                    this.AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin)
                        .Optional()
                        .Instruction(),
                    data => data.SourceCard.HostChildren).
                Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Grip, false)).Instruction().Effects(data =>
                {
                    // we are here in the code for both cases (not chosen, no target available).
                    if (data.SourceCard.HostChildren.Count == 0)
                    {
                        // if no hosted children exist, trash card
                        return new TrashEffect(data.SourceCard);
                    }
                    else
                    {
                        return null;
                    }
                });
            }

            private bool SearchFilter(AbilityInvocationData data, CardInstance card)
            {
                // Filter for identical titles
                CardInstance firstAlreadyChosenCard = data.SearchedCards.FirstOrDefault();
                // The second pick may not share a title with the first.
                if (firstAlreadyChosenCard != null)
                {
                    // because this is a pair, only one difference in titles is possible
                    if (firstAlreadyChosenCard.Info.Title == card.Info.Title)
                    {
                        return false;
                    }
                }

                // Virus and Weapon programs in either side of the pair
                List<Subtype> subtypes = card.GetFinalSubtypes();
                // Only Virus or Weapon subtypes pass, by final subtypes.
                return (subtypes.Contains(Subtype.Virus) || subtypes.Contains(Subtype.Weapon));
            }

            private RulesEffect[] GenerateHostEffectsForChosenCards(AbilityInvocationData data)
            {
                List<RulesEffect> results = new List<RulesEffect>();

                // The search may return 0, 1 or 2 cards, and each missing slot is skipped.
                CardInstance searchedCardOne = data.SearchedCards.Count > 0 ? data.SearchedCards[0] : null;
                CardInstance searchedCardTwo = data.SearchedCards.Count > 1 ? data.SearchedCards[1] : null;
                
                if (searchedCardOne != null)
                {
                    results.Add(new HostCardEffect(searchedCardOne, data.SourceCard, false, CardState.FaceUp));
                }
                if (searchedCardTwo != null)
                {
                    results.Add(new HostCardEffect(searchedCardTwo, data.SourceCard, false, CardState.FaceUp));
                }

                return results.ToArray();
            }
        }
        
        public class AvgustinaIvanovskaya : CardRules
        {
            public override void OnInstantiate()
            {
                // The first time each turn you install a virus, sabotage 1
                CardDefinitionUtilities.Instruction_Sabotage(
                this.AddTriggeredAbility(EventTrigger.OnOtherInstalled).TriggerCondition(data => data.TriggerParameters.SubjectCard.IsVirus).TriggerCondition(data => data.GameState.TurnHistory.None<InstallRecord>(r => r.InstalledCard.IsVirus)), 1);
            }
        }

        public class Backstitching : CardRules
        {
            public override void OnInstantiate()
            {
                // The mark is identified at the start of each Runner turn.
                AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).Instruction().Effects(data => new IdentifyMarkEffect());
                // While the current server is the marked one, the Runner may trash this card on an
                // encounter to bypass.
                CardDefinitionUtilities.Instruction_NestedCost(
                    AddTriggeredAbility(EventTrigger.OnOtherEncountered).Optional().TriggerCondition(data => data.GameState.CurrentServer == data.GameState.MarkedServer),
                    data => Costs.TRASH).IfPaid().Instruction().Effects(data => new BypassEffect());
            }
        }
        
        public class DaegFirstNetCat : CardRules
        {
            public override void OnInstantiate()
            {
                // This may charge whenever another card is scored or stolen.
                CardDefinitionUtilities.Instruction_ChargeUp(
                    AddTriggeredAbility(EventTrigger.OnOtherStolen, EventTrigger.OnOtherScored).Optional()
                );
            }
        }
        
        public class DrNukaVrolyck : CardRules
        {
            public override void OnInstantiate()
            {
                // 2 power counters are placed on install, and the card is trashed when they are
                // used up.
                LoadCounters(EventTrigger.OnInstall, 2, CounterType.Power);
                WhenCountersEmpty_Trash(CounterType.Power);

                // Each use costs a click and 1 power counter and draws 3.
                var drawInstruction = AddPaidAbility(new Costs { Clicks = 1, PowerCounters = 1 }).Instruction();

                drawInstruction.Effects(data => new DrawCardsEffect(PlayerSide.Runner, 3));
            }
        }
        
        public class EnvironmentalTesting : CardRules
        {
            public override void OnInstantiate()
            {
                // When you install a program or hardware, place 1 power counter on Environmental Testing
                CardDefinitionUtilities.Instruction_PlaceCountersOnThis(
                    AddTriggeredAbility(EventTrigger.OnOtherInstalled)
                        .TriggerCondition(data => data.TriggerParameters.SubjectCard.IsProgramOrHardware), 
                    CounterType.Power, 1);

                // When 4 counters are on Environmental Testing, trigger an ability which trashes it and gains 9 credits
                AddStaticTrigger().TriggerCondition(data => data.SourceCard.PowerCounters >= 4)
                    .Instruction().Effects(data => new RulesEffect [] { new TrashEffect(data.SourceCard), new GainCreditsEffect(PlayerSide.Runner, 9)});
            }
        }

        public class InfoBounty : CardRules
        {
            public override void OnInstantiate()
            {
                // Identify your mark at the start of your turn
                AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).AutoTrigger(AutoTriggerStep.Noninteractive).Instruction().Effects(data => new IdentifyMarkEffect());
                
                // After a run on the marked server ends, if it was the first run against that server this turn and you breached it, gain 2 [credit].
                AddTriggeredAbility(EventTrigger.OnRunEnded)
                    .TriggerCondition(data => data.TriggerParameters.SubjectRun.CurrentTarget == data.GameState.MarkedServer)
                    .TriggerCondition(EndedRunWasFirstRunAgainstMarkedServer)
                    .Instruction().Effects(data => 
                    {
                        if (!BreachedServerThisRun(data)) 
                        { 
                            // If no breach happened this run, no credits are gained.
                            return null; 
                        } 
                        
                        return new GainCreditsEffect(PlayerSide.Runner, 2); 
                    });
            }

            private bool EndedRunWasFirstRunAgainstMarkedServer(AbilityInvocationData data)
            {
                // The ended run's own record is expected to be present, so a count of 1 means it
                // was the first run on the marked server this turn.
                List<RunEndRecord> matchingRecords = data.GameState.TurnHistory.Where<RunEndRecord>(r => r.FinalTarget == data.GameState.MarkedServer);
                Asserts.True(matchingRecords.Any());
                return matchingRecords.Count == 1;
            }

            private bool BreachedServerThisRun(AbilityInvocationData data)
            {
                RunStartRecord mostRecentRunStartRecord = data.GameState.TurnHistory.OfType<RunStartRecord>().Last(); // Throws if none (invariant to this being called during a run)

                // Check if we breached the server since the start of this run
                return data.GameState.TurnHistory.Any<BreachRecord>(r => r.Timestamp > mostRecentRunStartRecord.Timestamp);
            }
        }

        public class LighttheFire : CardRules
        {
            public override void OnInstantiate()
            {
                // Pay 1 [click], trash Light the Fire and suffer 1 core damage: run a remote server. If successful, trash the cards in its root.
                // During that run, cards in the root of the server lose all abilities.

                Costs customCost = new Costs { Clicks = 1, TrashThis = true, EffectCosts = new List<Costs.EffectCost>
                    {
                        new Costs.EffectCost { EffectsFunc = (effectCostData, cards) => new List<RulesEffect>{new DamageEffect(1, DamageType.Core)}}
                    }
                };

                // On success against a remote server, every card in its root is trashed.
                CardDefinitionUtilities.Instruction_RunaRemote(AddPaidAbility(customCost))
                    .LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(data => data.GameState.CurrentServer is RemoteServer).Instruction().Effects(data => new TrashEffect(data.GameState.CurrentServer.Root, true));

                // Root cards lose their abilities only while the topmost run comes from this card.
                AddStaticAbility(card => new LoseAllAbilitiesState(data => data.TimingEngine.GetTopRunStructureOrNull()?.AbilitySource?.Data.SourceCard == data.CardSource && data.GameState.CurrentServer.Root.Contains(data.Candidate)));
            }
        }

        public class NoFreeLunch : CardRules
        {
            public override void OnInstantiate()
            {
                // Trash NFL: GAIN 3 credits
                AddPaidAbility(Costs.TRASH).Description("Gain 3{credit}.").Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Runner, 3));

                // Trash NFL: Remove 1 tag
                AddPaidAbility(Costs.TRASH).Description("Remove 1 tag.").Instruction().Effects(data => new RemoveTagEffect(1));
            }
        }
        
        public class StoneshipChartRoom : CardRules
        {
            public override void OnInstantiate()
            {
                // Trash Stoneship Chart Room: Draw 2 cards.
                CardDefinitionUtilities.Instruction_DrawCards(AddPaidAbility(Costs.TRASH), PlayerSide.Runner, 2);
                
                // Trash Stoneship Chart Room: Charge.
                CardDefinitionUtilities.Instruction_ChargeUp(AddPaidAbility(Costs.TRASH));
            }
        }
        
        public class TheTwinning : CardRules
        {
            public override void OnInstantiate()
            {
                // The first time each turn you spend credits from a rig card, place 1 power counter on The Twinning
                CardDefinitionUtilities.Instruction_PlaceCountersOnThis(
                    AddTriggeredAbility(EventTrigger.OnCreditsSpent)
                        .AutoTrigger(AutoTriggerStep.AccumulateCreditsAndCounters)
                        .TriggerCondition(data => data.TriggerParameters.CreditSourcesSpent?.Any(source => source.SourceCard?.Zone == CardInstanceZoneType.Rig) == true && data.GameState.TurnHistory.None<SpendCreditsRecord>(r => r.Source?.Zone == CardInstanceZoneType.Rig)),
                    CounterType.Power, 1);

                // Whenever you breach R&D or HQ, you may remove up to 2 power counters from The Twinning to access that many additional cards.
                AddTriggeredAbility(EventTrigger.OnBreach)
                    .TriggerCondition(data => (data.GameState.CurrentServer is RnD || data.GameState.CurrentServer is HQ)).AbilityCondition(data => data.SourceCard.PowerCounters > 0)
                    .Instruction()
                    .Choice(data => 
                    {   
                        // With 1 counter, the Runner may choose 0 or 1; the cap is 2.
                        return new NumericDecisionRequest
                        {
                            Minimum = 0,
                            Maximum = Math.Min(2, data.SourceCard.PowerCounters),
                            DecidingPlayer = PlayerSide.Runner
                        };
                    })
                        .Effects(data => 
                        {
                            // The chosen number of counters is removed from this card.
                            return new MoveCounterEffect(data.GetNumericChoice(), CounterType.Power, data.SourceCard, null);
                        }).Instruction().Effects(data =>
                        {
                            // The breached server is captured so the breach-scoped state adds
                            // accesses only there.
                            Server serverToMod = data.GameState.CurrentServer;
                            return new StateCreationEffect(new ModifyAccessAmountState(pData =>  (pData.BreachedServer == serverToMod) ? (data.GetNumericChoice()) : (0)), RulesScope.Breach);
                        });
            }
        }
        
        public class TsakhiaBankharGantulga : CardRules
        {
            public override void OnInstantiate()
            {
                // At the start of your turn, you may choose a server.
                AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).Optional().Instruction().Choice("ServerChoice", data => new SelectServerRequest
                {
                    DecidingPlayer = PlayerSide.Runner,
                    OptionIds = data.GameState.Servers.Select(s => s.InstanceID).ToList(),
                    EnabledOptions = data.GameState.Servers.Select(s => true).ToList()
                }).Effects(data => new StoreLocalDataEffect(data.SourceCard, "chosen_server_id", data.GetTypedDecision<SelectServerResponse>("ServerChoice").Choice, RulesScope.Turn));

                // This subroutine is built once and reused for every replacement.
                Ability replacementSub = CardDefinitionUtilities.Instruction_Damage(CreateIndependentSubroutineAbility().Description("Do 1 net damage."), 1, DamageType.Net, true);

                // While encountering ice protecting the chosen server, if exactly one encounter there is recorded this turn, its subroutines resolve as "Do 1 net damage."
                this.AddStaticAbility(card => new ReplaceSubroutineResolutionState(x =>
                {
                    if ((x.GameState.EncounteredIce != null) && x.GameState.EncounteredIce.Server == GetChosenServer(x.CardSource, x.GameState))
                    {
                        var count = x.GameState.TurnHistory.CountWhere<IceEncounteredRecord>(r => r.Encounter.EncounteredIce.Server == x.GameState.EncounteredIce.Server);
                        // A count of 1 limits the replacement to the first encounter this turn
                        // with ice protecting the chosen server.
                        if (count == 1)
                        {
                            return replacementSub;
                        }
                    }

                    return null;
                }));
            }

            private Server GetChosenServer(CardInstance sourceCard, CGameState gameState)
            {
                if (!sourceCard.HasLocalData("chosen_server_id"))
                {
                    // With no server chosen this turn, null is returned.
                    return null;
                }

                int id = sourceCard.RetrieveLocalData<int>("chosen_server_id");
                return gameState.GetServerByID(id);
            }
        }
        
        public class DjupstadGrid : CardRules
        {
            public override void OnInstantiate()
            {
                // When an agenda is scored from this server, do 1 core damage
                CardDefinitionUtilities.Instruction_Damage(AddTriggeredAbility(EventTrigger.OnOtherScored).TriggerCondition(data => data.TriggerParameters.OriginalCard.LastServer == data.SourceCard.Server), 1, DamageType.Core, true);
            }
        }
        
        public class Mavirus : CardRules
        {
            public override void OnInstantiate()
            {
                // Revealed while accessed
                StaticAbility_RevealWhileAccessed();

                // When Mavirus is accessed, the Corp may purge virus counters. Then, if it is rezzed, do 1 net damage
                CardDefinitionUtilities.Instruction_OptionalEffect(AddTriggeredAbility(EventTrigger.OnAccessed), PlayerSide.Corporation, "purge", "Purge virus counters", data => new PurgeVirusCountersEffect(), null)
                    .Instruction().Effects(data =>
                        {   
                            if (!data.SourceCard.IsRezzed) { return null; }

                            return new DamageEffect(1, DamageType.Net);
                        });

                // Trash: Purge virus counters
                AddPaidAbility(Costs.TRASH).Instruction().Effects(data => new PurgeVirusCountersEffect());
            }
        }
    }
}
