/*
 * Defines the rules for several Runner cards, each built in OnInstantiate by chaining ability
 * builders: instructions, targets, effects, conditions and resolution-time actions. A
 * resolution-time action method returns the choices the engine offers at that step, mostly runner
 * install actions, some with a credit cost modifier, often with a pass option so the player can
 * decline. Monolith keeps a charge counter in the invocation data across repeated passes through
 * one labelled instruction. Omnidrive pairs its hosting rules with a nested state effect that
 * changes how memory is counted for the programs it hosts.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.CreationAndControl
{
    public class Scavenge : CardRules
    {
        public override void OnInstantiate()
        {
            // The first instruction trashes one installed program the runner picks; the second
            // runs only if the resolution history then holds a TrashRecord, so the install choice
            // is skipped when nothing was trashed.
            AddPlayAbility()
            .Instruction()
            .Targets_RunnerPicksOneOf(data => data.GameState.InstalledPrograms())
            .Effects(data => new TrashEffect(data.GetTarget()))
            .Instruction().InstructionCondition(data => data.ResolutionHistory.Any<TrashRecord>())
            .ResolutionTimeActions(ScavengeRta);
        }

        /// <summary>
        /// Offers every program from the grip (as GetGripForPlayOrInstall returns it) and from the
        /// heap as an install, discounted by the printed cost of the program trashed in the first
        /// instruction, read back through GetTarget. For example, trashing a cost-3 program gives
        /// CreditCostModifier -3 on each offer.
        /// </summary>
        AvailableAction[] ScavengeRta(AbilityInvocationData data)
        {
            return data.GameState
            //valid programs from heap and grip
            .GetGripForPlayOrInstall()
            .Concat(data.GameState.Heap)
            .Where(c => c.Info.Type == CardType.Program)

            //construct list with changes to install cost
            .Select(ci => new AvailableAction
            {
                Type = PlayerActionType.InstallRunner,
                Card1 = ci,
                CreditCostModifier = -data.GetTarget().Info.Cost
            }).ToArray();
        }
    }

    public class CloneChip : CardRules
    {
        public override void OnInstantiate()
        {
            // The ability is offered only while ManualNCIGS finds at least one heap program the
            // runner can afford; its cost is trashing this card.
            AddPaidAbility(Costs.TRASH)
            .Description("Install a program from your heap (paying the install cost)")
            .AbilityCondition(ManualNCIGS)
            .Instruction()
            .ResolutionTimeActions(CloneChipRTA);
        }

        /// <summary>
        /// Each heap program becomes an install at its normal cost, with a pass entry appended so
        /// the runner can install nothing.
        /// </summary>
        AvailableAction[] CloneChipRTA(AbilityInvocationData data)
        {
            return data.GameState
                        .Heap
                        .Where(ci => ci.IsProgram)
                        .Select(ci => new AvailableAction
                        {
                            Type = PlayerActionType.InstallRunner,
                            Card1 = ci
                        })
                        //add pass-priority option
                        .Append(new AvailableAction { Type = PlayerActionType.PassPriority })
                        .ToArray();
        }

        /// <summary>
        /// Gets each heap program's install cost and asks whether the runner can pay it for an
        /// Install spending. It returns true at the first payable card, and false when the heap
        /// holds no programs.
        /// </summary>
        bool ManualNCIGS(AbilityInvocationData data)
        {
            return data.GameState
            .Heap
            .Where(c => c.Info.Type == CardType.Program)
            //if any of the cards are installable, the condition passes.
            .Any(c =>
            {
                var cost = data.GameState.GetInstallRunnerCardCost(c);
                return data.GameState.CanPayCosts(c, cost, SpendingType.Install, PlayerSide.Runner);
            });
        }
    }

    public class FeedbackFilter : CardRules
    {
        public override void OnInstantiate()
        {
            // Net damage prevention costs 3 credits and prevents 1; core damage prevention costs
            // trashing this card and prevents 2.
            PaidInterruptAbility_PreventTypedDamage(Costs.FromCredits(3), amount: 1, DamageType.Net);
            PaidInterruptAbility_PreventTypedDamage(Costs.TRASH, amount: 2, DamageType.Core);
        }
    }

    public class Monolith : CardRules
    {
        public override void OnInstantiate()
        {
            // Adds 3 memory for as long as the state is active.
            AddStaticAbility(card => new MemoryModifierState(3));
            // The cost is trashing one program chosen from the grip; the ability prevents 1 damage
            // of either core or net type.
            PaidInterruptAbility_PreventTypedDamage(Costs.EffectCost.Trash(1, gs => gs.GetGripForRevealOrTrash().FindAll(c => c.IsProgram), description: "Trash 1 program from your grip").AsCosts(), amount: 1, DamageType.Core, DamageType.Net);
            // On install, the counter starts at 3 and the "rtas" instruction repeats until a pass
            // or the counter reaches 0. Three installs run 3→2→1→0 and stop; install then pass
            // runs 3→2→1 and stops on the pass.
            AddTriggeredAbility(EventTrigger.OnInstall)
              .Instruction()
              .OnBegin(data => { data.Store("charges_left", 3); })
              .Instruction().Label("rtas")
              .ResolutionTimeActions(MonolithRTA)
              .OnRta((data, aa) => {
                  // Every chosen action decrements the counter, a pass included, before done is
                  // computed from it.
                  data.Store("charges_left", data.Retrieve<int>("charges_left") - 1);
                  data.Store("done", aa.Type == PlayerActionType.PassPriority || data.Retrieve<int>("charges_left") == 0);
              })
              .Goto(data => data.Retrieve<bool>("done") ? "end" : "rtas");
        }

        /// <summary>
        /// Each grip program is offered with a flat 4-credit discount on its install cost, followed
        /// by a pass entry.
        /// </summary>
        AvailableAction[] MonolithRTA(AbilityInvocationData data)
        {
            var actions = data.GameState
            .GetGripForPlayOrInstall()
            //get programs
            .FindAll(c => c.IsProgram)
            .Select(c => new AvailableAction()
            {
                Type = PlayerActionType.InstallRunner,
                Card1 = c,
                CreditCostModifier = -4
            }).ToList();

            actions.Add(new AvailableAction { Type = PlayerActionType.PassPriority });
            return actions.ToArray();
        }
    }

    public class Omnidrive : CardRules
    {
        //one recurring credit
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 1;
        }

        public override void OnInstantiate()
        {
            // The state removes hosted programs from memory counting; the next ability lets the
            // recurring credit pay only for Use spending on a card this card hosts.
            AddStaticAbility(card => new OmniDriveState());
            //Recurring credits on this card can be used to pay for using hosted programs
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData => pData.SpendingType == SpendingType.Use
                                                                                        && pData.CardSource.HostChildren.Contains(pData.CardToPayFor)));
        }

        public override bool CanHostCard(CardInstance thisCard, CardInstance target)
        {
            // Only programs whose final memory cost is at most hostCapacity (1) may be hosted, so
            // the one constant caps both the slot count and the memory cost.
            return target.IsProgram
            && target.GetFinalMemoryCost() <= hostCapacity;
        }

        public override int GetHostCapacity()
        {
            return hostCapacity;
        }

        private const int hostCapacity = 1;

        public class OmniDriveState : StateEffect
        {
            public override bool CountMemoryCost(CardInstance context)
            {
                // Owner is the card the state belongs to; memory is still counted for every card
                // not among its hosted children.
                return !Owner.HostChildren.Contains(context);
            }
        }
    }
}
