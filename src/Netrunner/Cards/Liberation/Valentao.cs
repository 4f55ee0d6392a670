/*
 * Ice rules with an additional rez cost and three subroutines. The rez cost offers a choice
 * between taking 1 bad publicity and removing 1 tag. The subroutines gain the Corp 2 credits, make
 * the Runner lose 2 credits, and end the run when the Corp's credit pool is larger.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class Valentao : CardRules
    {
        public override void OnInstantiate()
        {
            // removeTagCost is declared first, then attached as the alternative to
            // firstAdditionalCost. This makes bad publicity the main option and tag removal the
            // other.
            Costs removeTagCost;

            Costs firstAdditionalCost = new()
            {
                EffectCosts = new List<Costs.EffectCost>
                {
                    new()
                    {
                        EffectsFunc = (_, _) =>
                            new List<RulesEffect> { new BadPublicityEffect(1) }
                    }
                }
            };

            removeTagCost = new Costs
            {
                EffectCosts = new List<Costs.EffectCost>
                {
                    new()
                    {
                        // Tag removal can be chosen only while the game state shows at least one
                        // tag. The static lambda reads nothing but the context passed in.
                        CanBePaidFunc = static ctx => ctx.GameState.Tags > 0,
                        EffectsFunc = (_, _) =>
                            new List<RulesEffect> { new RemoveTagEffect(1) }
                    }
                }
            };

            firstAdditionalCost.Alternatives = new List<Costs> { removeTagCost };

            AddAdditionalCost(
                "As an additional cost to rez Valentão, take 1 bad publicity or remove 1 tag.",
                SpendingType.Rez,
                firstAdditionalCost
            );

            AddSubroutineAbility(
                "Gain 2{credit}."
            ).Instruction().Effects(data =>
                new GainCreditsEffect(PlayerSide.Corporation, 2)
            );
            AddSubroutineAbility(
                "The Runner loses 2{credit}."
            ).Instruction().Effects(data =>
                new LoseCreditsEffect(PlayerSide.Runner, 2)
            );
            AddSubroutineAbility(
                "End the run if you have more credits than the Runner."
            )
            .Instruction()
            .InstructionCondition(data =>
                data.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) > data.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner)
            )
            .Effects(data => new EndTheRunEffect());
        }
    }
}
