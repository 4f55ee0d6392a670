/*
 * An operation that requires removing 1 tag as an additional cost, then offers a free rez of any
 * unrezzed ice. If the rezzed ice has subroutines, the Corp may pick at most one by index, and
 * that subroutine resolves on the card. The card passes between instructions under the
 * "rezzed_card" local key.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class Unleash : CardRules
    {
        public override void OnInstantiate()
        {
            AddAdditionalCost("As an additional cost to play this operation, remove 1 tag.", SpendingType.Play, new Costs
            {
                EffectCosts = new List<Costs.EffectCost>
                {
                    new Costs.EffectCost()
                    {
                        // The cost can be paid only with at least one tag, and paying it removes
                        // exactly one.
                        CanBePaidFunc = data => data.GameState.Tags > 0,
                        EffectsFunc = (data, cards) => new List<RulesEffect>()
                        {
                            new RemoveTagEffect(1)
                        }
                    }
                }
            });

            AddPlayAbility()
                .Instruction()
                .ResolutionTimeActions(UnleashRezRTA)
                .OnRta((data, actionTaken) => data.Store("rezzed_card", actionTaken?.Card1))
                .Instruction()
                .InstructionCondition(data => data.Retrieve<CardInstance>("rezzed_card") != null && data.Retrieve<CardInstance>("rezzed_card").GetFinalSubroutines().Any())
                .Choice(data => new SelectSubroutinesRequest() 
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    Minimum = 0,
                    Maximum = 1,
                    Cards = new List<int>() { data.Retrieve<CardInstance>("rezzed_card").InstanceID },
                    OptionsPerCard = new List<List<int>>() { Enumerable.Range(0, data.Retrieve<CardInstance>("rezzed_card").GetFinalSubroutines().Count).ToList() }
                })
                .Effects(data => 
                {
                    var decision = data.GetTypedDecision<SelectSubroutinesResponse>();
                    // Minimum is 0, so the Corp may choose nothing; a missing response or empty
                    // choice produces no effect.
                    if (decision == null || !decision.ChosenIndices.Any())
                        return null;

                    var card = data.Retrieve<CardInstance>("rezzed_card");
                    // Maximum is 1, so Single takes the one chosen index from the range built for
                    // the request, e.g. 3 subroutines give options 0, 1 and 2.
                    var selection = decision.ChosenIndices.Single();
                    return new ResolveSubroutineEffect(card.GetFinalSubroutines()[selection], card);
                });
        }

        private AvailableAction[] UnleashRezRTA(AbilityInvocationData data)
        {
            // Each unrezzed ice becomes a rez option with IgnoreAllCosts set, so no credits are
            // asked.
            return data.GameState.GetUnrezzedIce().Select(ci => new AvailableAction()
            {
                Type = PlayerActionType.Rez,
                Card1 = ci,
                IgnoreAllCosts = true
            }).ToArray();
        }
    }
}
