/*
 * Each class registers a card's abilities inside OnInstantiate by chaining builders from
 * CardRules: subroutines, triggered abilities, play conditions, play abilities and a paid
 * interrupt. A decision is named by the string key passed to Choice, and a later Effects or Goto
 * lambda reads it back from data.DecisionResponses under that same key, so the two strings must
 * stay identical. Fairchild30 branches between labelled instructions with Goto. CitadelSanctuary's
 * trace hands over a factory that builds a one-shot delayed trigger to read the trace result.
 */
#nullable enable
using Netrunner;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.Flashpoint
{
    public class Aiki : CardRules
    {
        public override void OnInstantiate()
        {
            // This subroutine only starts the psi game. The two-card draw is a separate triggered
            // ability on this card that fires when the psi spends differ, so the subroutine needs
            // no follow-up instruction.
            AddSubroutineAbility("You and the Runner secretly spend 0credit, 1credit, or 2credit. Reveal spent credits. If you and the Runner spent a different number of credits, the Runner draws 2 cards.")
                .Instruction()
                .Effects(_ => new PsiEffect());

            Subroutine_Damage(1, DamageType.Net, true);

            Subroutine_Damage(1, DamageType.Net, true);

            TriggeredAbility_ThisCard_PsiDifferent()
                .Instruction()
                .Effects(_ => new DrawCardsEffect(PlayerSide.Runner, 2));
        }
    }

    public class Bulwark : CardRules
    {
        public override void OnInstantiate()
        {
            IllicitICE_BadPublicity();

            // The condition is checked on each encounter and scans every card in the Rig for the
            // AI subtype among its final subtypes. If the Rig has no AI card, the Corp gains
            // nothing.
            AddTriggeredAbility(EventTrigger.OnEncounter)
                .AbilityCondition(data => data.GameState.Rig.Any(c => c.GetFinalSubtypes().Contains(Subtype.AI)))
                .Instruction()
                .Effects(_ => new GainCreditsEffect(PlayerSide.Corporation, 2));

            // The Runner chooses one card from InstalledPrograms, and that choice becomes the
            // target that TrashEffect removes.
            CardDefinitionUtilities
                .Targets_RunnerPicksOneOf(AddSubroutineAbility()
                    .Description("The Runner trashes 1 installed program.")
                    .Instruction(),
                data => data.GameState.InstalledPrograms())
                .Effects(data => new TrashEffect(data.GetTarget()));

            // Instruction_EndTheRun receives the builder after the 2-credit gain is attached, so
            // the gain is set up before the end-the-run step is wrapped around it. The same
            // subroutine is then added a second time below.
            CardDefinitionUtilities.Instruction_EndTheRun(AddSubroutineAbility()
                .Description("Gain 2{credit}. End the run.")
                .Instruction()
                .Effects(_ => new GainCreditsEffect(PlayerSide.Corporation, 2)));

            CardDefinitionUtilities.Instruction_EndTheRun(AddSubroutineAbility()
                .Description("Gain 2{credit}. End the run.")
                .Instruction()
                .Effects(_ => new GainCreditsEffect(PlayerSide.Corporation, 2)));
        }
    }

    public class Fairchild30 : CardRules
    {
        public override void OnInstantiate()
        {
            PaidAbility_BioroidBreak(3);

            AddPayOrTrashSubroutine();

            AddPayOrTrashSubroutine();

            // The Corp makes the choice here. Option index 0 maps to core damage and any other
            // index ends the run, so the order of the Options list must match the check in the
            // Effects lambda.
            AddSubroutineAbility("Do 1 core damage or end the run")
                .Instruction()
                .Choice("core_or_etr", _ => new SelectSimpleOptionRequest
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    Minimum = 1,
                    Maximum = 1,
                    Options = new List<string> { "Do 1 core damage", "End the run" },
                    EnabledOptions = new List<bool> { true, true },
                })
                .Effects(data =>
                {
                    var choice = data.DecisionResponses["core_or_etr"] as SelectSimpleOptionResponse;
                    if (choice.ChosenIndices[0] == 0)
                    {
                        return new DamageEffect(1, DamageType.Core);
                    }
                    else
                    {
                        return new EndTheRunEffect();
                    }
                });

            // Local helper that is called twice, giving the card two identical pay-or-trash
            // subroutines. The Runner picks an option, and a disabled option is one they cannot
            // use: paying needs 3 credits they can afford, and trashing needs at least one card in
            // the Rig. Goto then jumps to the "trash" or "credits" instruction. The trash
            // instruction jumps to "end" afterwards so it never falls through into the credit
            // payment. The credits instruction comes last, so nothing follows it.
            void AddPayOrTrashSubroutine()
            {
                AddSubroutineAbility("The Runner must pay 3{credit} or trash 1 of their installed cards.")
                    .Instruction()
                    .Choice("credits_or_trash", data => new SelectSimpleOptionRequest
                    {
                        DecidingPlayer = PlayerSide.Runner,
                        Minimum = 1,
                        Maximum = 1,
                        Options = new List<string> { "Pay 3{credit}", "Trash 1 installed card" },
                        EnabledOptions = new List<bool>
                        {
                            data.GameState.CanPayCosts(null, Costs.FromCredits(3), SpendingType.None, PlayerSide.Runner, null, null),
                            data.GameState.Rig.Any()
                        },
                    })
                    .Goto(GetNextInstructionLabel)

                    .Instruction()
                    .Label("trash")
                    .Targets(data => new TargetDefinition
                    {
                        ChoosingPlayer = PlayerSide.Runner,
                        Min = 1,
                        Max = 1,
                        ValidTargets = data.GameState.Rig,
                    })
                    .Effects(data => new TrashEffect(data.GetTargetList(), true))
                    .Goto(_ => "end")

                    .Instruction()
                    .Label("credits")
                    .MandatoryNestedCost(data => new NestedCost
                    {
                        CostOptions = new Costs[] { Costs.FromCredits(3) },
                        Side = PlayerSide.Runner
                    });
            }
        }

        /// <summary>
        /// Maps the Runner's answer to a label. Index 0 ("Pay 3{credit}") returns "credits" and any
        /// other index returns "trash". For example, choosing "Trash 1 installed card" (index 1)
        /// leads to the TrashEffect and then to "end".
        /// </summary>
        private string GetNextInstructionLabel(AbilityInvocationData data)
        {
            // If no answer was recorded under the key, the method skips both branches and returns
            // "end".
            if (!data.DecisionResponses.ContainsKey("credits_or_trash")) return "end";

            var choice = data.DecisionResponses["credits_or_trash"] as SelectSimpleOptionResponse;
            if (choice.ChosenIndices[0] == 0)
            {
                return "credits";
            }
            else
            {
                return "trash";
            }
        }
    }

    public class Mausolus : CardRules
    {
        public override void OnInstantiate()
        {
            // All three subroutines read SourceCard.AdvancementTokens when they resolve, so
            // counters added at any point before then change the outcome. With 2 counters the Corp
            // gains 1 credit and deals 1 net damage; with 3 or more it gains 3 credits and deals 3
            // net damage.
            StaticAbility_CanBeAdvanced();

            AddSubroutineAbility()
                .Description("Gain 1{credit}. If there are 3 or more hosted advancement counters, instead gain 3{credit}.")
                .Instruction()
                .Effects(data =>
                {
                    var amount = data.SourceCard.AdvancementTokens >= 3 ? 3 : 1;
                    return new GainCreditsEffect(PlayerSide.Corporation, amount);
                });

            AddSubroutineAbility()
                .Description("Do 1 net damage. If there are 3 or more hosted advancement counters, instead do 3 net damage.")
                .Instruction()
                .Effects(data =>
                {
                    var amount = data.SourceCard.AdvancementTokens >= 3 ? 3 : 1;
                    return new DamageEffect(amount, DamageType.Net);
                });

            AddSubroutineAbility()
                .Description("Give the Runner 1 tag. If there are 3 or more hosted advancement counters, instead give the Runner 1 tag and end the run.")
                .Instruction()
                .Effects(data =>
                {
                    // At 3 or more counters the subroutine returns two effects in order, a tag and
                    // then the end of the run. Below that threshold it returns only the tag.
                    if (data.SourceCard.AdvancementTokens >= 3)
                    {
                        return new RulesEffect[]
                        {
                            new TagsEffect(1),
                            new EndTheRunEffect()
                        };
                    }
                    return new RulesEffect[] { new TagsEffect(1) };
                });
        }
    }

    public class Thoth : CardRules
    {
        public override void OnInstantiate()
        {
            // The encounter trigger gives a tag before any subroutine fires. Both trace results
            // read GameState.Tags when the success effect is built, so a tag from this trigger
            // that has already resolved counts. For example, a Runner with 1 tag would then take 2
            // net damage.
            AddTriggeredAbility(EventTrigger.OnEncounter)
                .Instruction()
                .Effects(data => new TagsEffect(1));

            CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility("Trace(4) – If successful, do 1 net damage for each tag the Runner has."), 4, data => new DamageEffect(data.GameState.Tags, DamageType.Net));

            CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility("Trace(4) – If successful, the Runner loses 1{credit} for each tag they have."), 4, data => new LoseCreditsEffect(PlayerSide.Runner, data.GameState.Tags));
        }
    }

    public class ArkLockdown : CardRules
    {
        public override void OnInstantiate()
        {
            // The card can be played only when the Heap holds at least one card.
            AddPlayCondition(ManualNCIGS);

            AddPlayAbility()
                .Instruction()
                .Choice("ArkLockdownChoice", _ => new SelectCardNameRequest { DecidingPlayer = PlayerSide.Corporation })
                .Effects(data =>
                {
                    var choice = data.DecisionResponses["ArkLockdownChoice"] as SelectCardNameResponse;
                    // Every Heap card whose title exactly matches the named card is collected, so
                    // duplicates are all removed from the game together. A name that matches
                    // nothing yields an empty list.
                    var toLose = data.GameState.Heap.FindAll(ci => ci.Info.Title == choice.Name);
                    return MoveCardsEffect.CreateRemoveFromGame(toLose);
                });

            bool ManualNCIGS(AbilityInvocationData data)
            {
                return data.GameState.Heap.Any();
            }
        }
    }

    public class BOOM : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // Playable only when the Runner has at least 2 tags. It is also subject to the double
            // additional cost registered above.
            AddPlayCondition(data => data.GameState.Tags >= 2);

            AddPlayAbility()
                .Instruction()
                .Effects(_ => new DamageEffect(7, DamageType.Meat));
        }
    }

    public class HardHittingNews : CardRules
    {
        public override void OnInstantiate()
        {
            // Playable only when LastTurnHistory.Run() reports true. If the trace succeeds, the
            // Runner receives 4 tags.
            AddPlayCondition(data => data.GameState.LastTurnHistory.Run());

            CardDefinitionUtilities.Instruction_Trace(AddPlayAbility(), 4, data => new TagsEffect(4));
        }
    }

    public class CitadelSanctuary : CardRules
    {
        public override void OnInstantiate()
        {
            // At the end of the Runner's turn, and only while the Runner is tagged, this starts a
            // trace with base 1. GenerateCitadelTraceTrigger is passed along so a trigger can be
            // built to watch that trace's result.
            AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd)
                .TriggerCondition(data => data.GameState.IsRunnerTagged())
                .Instruction()
                .Effects(data => new TraceEffect(1, data, GenerateCitadelTraceTrigger));

            // The cost trashes this card and also runs an effect cost that trashes the cards
            // returned by GetGripForRevealOrTrash. The effects are attached through cpa below,
            // after the ability has been created.
            Ability cpa = AddPaidInterruptAbility(new Costs
            {
                TrashThis = true,
                EffectCosts = new Costs.EffectCost { EffectsFunc = (data, _) => new List<RulesEffect> { new TrashEffect(data.GameState.GetGripForRevealOrTrash(), false) } }.AsList(),
            })
                .Description("Prevent all meat damage.")
                .RelevanceCondition(IsRelevant)
                .Instruction();

            cpa.Effects(_ => new PreventDamageEffect(DamageType.Meat));

            bool IsRelevant(AbilityInvocationData data, List<RulesEffect> effects)
            {
                // The interrupt is offered only when an imminent effect is preventable meat damage
                // with an actual amount above zero. Net damage, unpreventable damage and
                // zero-amount damage do not make it relevant.
                return effects.Any(e => e is DamageEffect { mIsPreventable: true, mType: DamageType.Meat, ActualAmount: > 0 });
            }
        }

        /// <summary>
        /// The delayed trigger fires once, on the next trace result. It removes 1 tag when the
        /// Corp's trace strength is less than or equal to the Runner's, so a tie also removes the
        /// tag.
        /// </summary>
        private Ability GenerateCitadelTraceTrigger()
        {
            return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce)
                .TriggerCondition(data => data.TriggerParameters.CorpTraceStrength <= data.TriggerParameters.RunnerTraceStrength)
                .Instruction()
                .Effects(_ => new RemoveTagEffect(1));
        }
    }
}
