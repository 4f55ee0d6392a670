/*
 * Defines Corporation ice cards. Most subroutines come from shared helpers (end the run, damage,
 * bioroid break, trace, trash a program), while custom ones are built from instructions, effects
 * and resolution-time actions. Howler and Minelayer offer install choices with a pass option.
 * Howler stores the chosen card in the invocation data, and a delayed trigger reads it back when
 * the run ends. Zed 1.0 decides its damage by scanning the turn history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.CreationAndControl
{
    public class Bastion : CardRules
    {
        public override void OnInstantiate()
        {
            Subroutine_EndTheRun();
        }
    }

    public class Datapike : CardRules
    {
        public override void OnInstantiate()
        {
            // A mandatory nested cost asks the runner for 2 credits as Use spending; IfNotPaid
            // attaches the end-the-run instruction only to the unpaid case. A separate end-the-run
            // subroutine follows.
            AddSubroutineAbility("The Runner must pay 2, if able. If the Runner cannot pay 2, end the run.")
            .Instruction()
            .MandatoryNestedCost(data => new NestedCost
            {
                CostOptions = new Costs[] { Costs.FromCredits(2) },
                Side = PlayerSide.Runner,
                SpendingType = SpendingType.Use
            }).IfNotPaid().Instruction_EndTheRun();
            Subroutine_EndTheRun();
        }
    }

    public class Heimdall20 : CardRules
    {
        public override void OnInstantiate()
        {
            PaidAbility_BioroidBreak(2);
            Subroutine_Damage(1, DamageType.Core, true);
            // Both effects come from a single instruction in one array, with damage listed before
            // ending the run.
            AddSubroutineAbility("Do 1 core damage and end the run.")
            .Instruction()
            .Effects(data => new RulesEffect[] { new DamageEffect(1, DamageType.Core), new EndTheRunEffect() });
            Subroutine_EndTheRun();
        }
    }

    public class Howler : CardRules
    {
        public override void OnInstantiate()
        {
            // When the corp passes, done is true and the ability goes straight to "end". Otherwise
            // the chosen card is stored as installed_card and the next instruction rezzes it and
            // registers the delayed cleanup.
            AddSubroutineAbility(@"You may install and rez a piece of bioroid ice from HQ or Archives, ignoring all costs, placing it directly behind Howler. If you do, derez that piece of ice and trash Howler after the run is completed.")
            .Instruction()
            .ResolutionTimeActions(HowlerRTA)
            .OnRta((data, actionTaken) => { data.Store("done", actionTaken.Type == PlayerActionType.PassPriority); data.Store("installed_card", actionTaken.Card1); })
            .Goto(data => data.Retrieve<bool>("done") ? "end" : "register_delayed_triggers")
            .Instruction().Label("register_delayed_triggers")
            .Effects(data => {
                // The delayed trigger is scoped to the run and fires once when the run ends.
                // dtData belongs to the trigger itself, so the installed card is read from
                // DelayedTriggerCreationData instead; the source card trashed there is Howler.
                return new RulesEffect[] {
                    new RezEffect(data.Retrieve<CardInstance>("installed_card")),
                    new SpawnDelayedTriggerEffect(RulesScope.Run, data, () => CreateDelayedTrigger(EventTrigger.OnRunEnded, TriggerPersistence.FireOnce)
                    .Instruction()
                    .Effects(dtData => {
                        return new RulesEffect[] {
                            new TrashEffect(dtData.SourceCard),
                            new DerezEffect(dtData.SourceAbility.DelayedTriggerCreationData.Retrieve<CardInstance>("installed_card"))
                        };
                    }))
                };
            });

            // Collects bioroid ice from HQ's hand and from the Archives discard, and offers each
            // for install in Howler's server at Howler's current ice index with all costs ignored,
            // followed by a pass entry.
            AvailableAction[] HowlerRTA(AbilityInvocationData data)
            {
                var cards = new List<CardInstance>();
                //hq
                cards.AddRange(data.GameState.HQ.Hand.Where(ci => ci.Info.Type == CardType.ICE && ci.GetFinalSubtypes().Contains(Subtype.Bioroid)));
                //archives
                cards.AddRange(data.GameState.Archives.Discard.Where(ci => ci.Info.Type == CardType.ICE && ci.GetFinalSubtypes().Contains(Subtype.Bioroid)));

                int howlerIndex = data.GameState.GetIceIndex(data.SourceCard);

                return cards.Select(ci => new AvailableAction
                {
                    Type = PlayerActionType.InstallCorp,
                    Server = data.SourceCard.Server,
                    Card1 = ci,
                    DestinationIndex = howlerIndex,
                    IgnoreAllCosts = true
                })
                .Append(new AvailableAction { Type = PlayerActionType.PassPriority })
                .ToArray();
            }
        }
    }

    public class Ichi20 : CardRules
    {
        public override void OnInstantiate()
        {
            PaidAbility_BioroidBreak(2);
            // Two separate trash-program subroutines are registered, so each can be broken on its
            // own.
            Subroutine_TrashOneProgram();
            Subroutine_TrashOneProgram();
            // One trace of base strength 3; success applies both the tag and 1 core damage.
            AddSubroutineAbility("Trace(3) - If successful, give the Runner 1 tag and do 1 core damage.")
            .Instruction_Trace(3, data => new RulesEffect[] { new TagsEffect(1), new DamageEffect(1, DamageType.Core) });
        }
    }

    public class Minelayer : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("You may install a piece of ice from HQ as the outermost piece of ice protecting this server, ignoring all install costs.")
            .Instruction()
            .ResolutionTimeActions(MinelayerRTA);
        }

        /// <summary>
        /// Every ice in HQ's hand is offered for install in this ice's server with install costs
        /// ignored; unlike Howler, no DestinationIndex is set. A pass entry is added at the end.
        /// </summary>
        AvailableAction[] MinelayerRTA(AbilityInvocationData data)
        {
            return data.GameState.HQ
                        .Hand
                        .Where(ci => ci.Info.Type == CardType.ICE)
                        .Select(ci => new AvailableAction
                        {
                            Type = PlayerActionType.InstallCorp,
                            Server = data.SourceCard.Server,
                            Card1 = ci,
                            IgnoreInstallCosts = true
                        })
                        .Append(new AvailableAction { Type = PlayerActionType.PassPriority })
                        .ToArray();
        }
    }

    public class Viktor20 : CardRules
    {
        public override void OnInstantiate()
        {
            PaidAbility_BioroidBreak(2);
            // The paid ability spends one power counter, and the trace subroutine adds that
            // counter back onto this card through MoveCounterEffect with a null source.
            AddPaidAbility(Costs.ONE_POWER_COUNTER).Description("Do 1 core damage.").Instruction_Damage(1, DamageType.Core, true);
            AddSubroutineAbility("Trace(2) – If successful, place 1 power counter on Viktor 2.0.")
            .Instruction_Trace(2, data => new MoveCounterEffect(1, CounterType.Power, null, data.SourceCard));
            Subroutine_EndTheRun();
        }
    }

    public class Zed10 : CardRules
    {
        public override void OnInstantiate()
        {
            PaidAbility_BioroidBreak(1);
            // Takes the timestamp of the latest RunStartRecord, so Last needs at least one in the
            // turn history. It deals damage only if a later SubroutineBrokenRecord came from an
            // ability whose source card is on the Corporation side.
            AddSubroutineAbility("If the Runner has spent at least 1 click to break a subroutine during this run, do 1 core damage.")
            .Instruction()
            .Effects(
                data =>
                {
                    //last run's timestamp
                    ulong timestamp = data.GameState.TurnHistory
                                                    .OfType<RunStartRecord>()
                                                    .Last()
                                                    .Timestamp;

                    //check if a corp card's break ability (paid with clicks) broke a subroutine since
                    if (!data.GameState.TurnHistory
                                .Any<SubroutineBrokenRecord>(sbr => sbr.Timestamp > timestamp
                                 && sbr.Effect.AbilitySource.Data.SourceCard.Info.Side == PlayerSide.Corporation))
                    {
                        // A null return gives the subroutine no effect.
                        return null;
                    }
                    else
                    {
                        return new DamageEffect(1, DamageType.Core);
                    }
                }
            );
            // A second subroutine, identical to the first, so each copy checks the history on its
            // own.
            AddSubroutineAbility("If the Runner has spent at least 1 click to break a subroutine during this run, do 1 core damage.")
            .Instruction()
            .Effects(
                data =>
                {
                    //last run's timestamp
                    ulong timestamp = data.GameState.TurnHistory
                                                    .OfType<RunStartRecord>()
                                                    .Last()
                                                    .Timestamp;

                    //check if a corp card's break ability (paid with clicks) broke a subroutine since
                    if (!data.GameState.TurnHistory
                                .Any<SubroutineBrokenRecord>(sbr => sbr.Timestamp > timestamp
                                && sbr.Effect.AbilitySource.Data.SourceCard.Info.Side == PlayerSide.Corporation))
                    {
                        return null;
                    }
                    else
                    {
                        return new DamageEffect(1, DamageType.Core);
                    }
                }
            );
        }
    }
}
