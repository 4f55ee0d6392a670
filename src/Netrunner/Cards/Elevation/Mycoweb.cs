/*
 * Defines ice whose four subroutines let the Corporation install ice from Archives at no cost, or
 * rez installed ice for 2 credits less. It can also resolve a subroutine borrowed from a rezzed
 * sentry or from another rezzed code gate. The install and rez options are offered as
 * resolution-time action lists that include a pass option. The borrowing subroutines first check
 * that a candidate exists. They then take a chosen card and subroutine index and resolve that
 * subroutine with the chosen ice as its source.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Elevation
{
    public class Mycoweb : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("You may install 1 piece of ice from Archives, ignoring all costs.")
                .Instruction().ResolutionTimeActions(InstallIceFromArchivesIgnoringCost);
            AddSubroutineAbility("You may rez 1 installed piece of ice, paying 2{credit} less.")
                .Instruction().ResolutionTimeActions(RezIceWithDiscount);

            // Skipped when no rezzed sentry with subroutines exists, so the choice is never built
            // from an empty list.
            AddSubroutineAbility("Resolve 1 subroutine on a rezzed sentry.")
                .Instruction().InstructionCondition(data => GetRezzedSentries(data).Any())
                .Choice(ChooseSubroutineFromCards(GetRezzedSentries))
                .Effects(data =>
                {
                    // Single() expects the response to hold exactly one chosen card id and exactly
                    // one index; otherwise it throws.
                    var response = data.GetTypedDecision<SelectSubroutinesResponse>();
                    int sentryId = response.ChosenCards.Single();
                    int chosenIndex = response.ChosenIndices.Single();
                    var chosenSentry = data.GameState.GetInstanceFromId(sentryId);
                    // The index refers to GetFinalSubroutines, the same list the candidates were
                    // filtered on.
                    var chosenSubroutine = chosenSentry.GetFinalSubroutines()[chosenIndex];
                    return new ResolveSubroutineEffect(chosenSubroutine, chosenSentry);
                });

            // Unlike the sentry version, this excludes this ice itself, so it cannot pick one of
            // its own subroutines.
            AddSubroutineAbility("Resolve 1 subroutine on another rezzed code gate.")
                .Instruction().InstructionCondition(data => GetOtherRezzedCodeGates(data).Any())
                .Choice(ChooseSubroutineFromCards(GetOtherRezzedCodeGates))
                .Effects(data =>
                {
                    var response = data.GetTypedDecision<SelectSubroutinesResponse>();
                    int codeGateId = response.ChosenCards.Single();
                    int chosenIndex = response.ChosenIndices.Single();
                    var chosenCodeGate = data.GameState.GetInstanceFromId(codeGateId);
                    var chosenSubroutine = chosenCodeGate.GetFinalSubroutines()[chosenIndex];
                    return new ResolveSubroutineEffect(chosenSubroutine, chosenCodeGate);
                });
        }
        /// <summary>
        /// Offers one InstallCorp action with IgnoreAllCosts for each ice card in Archives.
        /// PassPriority is added last, so the Corporation may decline even when Archives holds no
        /// ice.
        /// </summary>
        private AvailableAction[] InstallIceFromArchivesIgnoringCost(AbilityInvocationData data)
        {
            return data.GameState.Archives.Discard.Where(ci => ci.IsIce).Select(ci => new AvailableAction()
            {
                Type = PlayerActionType.InstallCorp,
                Card1 = ci,
                IgnoreAllCosts = true
            })
                .Append(new AvailableAction() { Type = PlayerActionType.PassPriority })
                    .ToArray();
        }

        /// <summary>
        /// Every unrezzed ice is offered with a credit modifier of -2; for example, ice costing 5
        /// to rez would be offered at 3. PassPriority allows declining.
        /// </summary>
        private AvailableAction[] RezIceWithDiscount(AbilityInvocationData data)
        {
            return data.GameState.GetUnrezzedIce().Select(ci => new AvailableAction()
            {
                Type = PlayerActionType.Rez,
                Card1 = ci,
                CreditCostModifier = -2
            })
                .Append(new AvailableAction() { Type = PlayerActionType.PassPriority })
                    .ToArray();
        }
        
        /// <summary>
        /// Candidates are rezzed ice whose GetFinalSubtypes include Sentry and that have at least
        /// one subroutine in GetFinalSubroutines.
        /// </summary>
        private List<CardInstance> GetRezzedSentries(AbilityInvocationData data)
        {
            return data.GameState.GetRezzedIce()
                .Where(ice => ice.GetFinalSubtypes().Contains(Subtype.Sentry))
                .Where(ice => ice.GetFinalSubroutines().Any()).ToList();
        }

        private List<CardInstance> GetOtherRezzedCodeGates(AbilityInvocationData data)
        {
            return data.GameState.GetRezzedIce()
                .Where(ice => ice.GetFinalSubtypes().Contains(Subtype.CodeGate))
                .Where(ice => ice != data.SourceCard)
                .Where(ice => ice.GetFinalSubroutines().Any()).ToList();
        }
    }
}
