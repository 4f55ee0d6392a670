/*
 * Sets up an ice with a Runner icebreaking ability and three subroutines. The ability costs the
 * Runner 1 click and breaks 1 subroutine on Tyr only. After each use, the Corp gets one extra
 * click allotted for its next turn. The subroutines deal 2 preventable core damage, trash a
 * Corp-chosen rig card and then give the Corp 3 credits, and end the run.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Tyr : CardRules
    {

        public override void OnInstantiate()
        {
            Ability icebreakerAbility = CardDefinitionUtilities.IcebreakingConditions(AddPaidAbility(new Costs { EffectCosts = new List<Costs.EffectCost>
            {
                new Costs.EffectCost
                {
                    // The cost can only be paid while the Runner has at least one click left, so
                    // the ability is unavailable at 0 clicks.
                    CanBePaidFunc = data => data.GameState.GetRemainingClicks(PlayerSide.Runner) > 0,
                    EffectsFunc = (data, cards) => new List<RulesEffect>{ new LoseClicksEffect(PlayerSide.Runner, 1) }
                }
            } }).Description("Lose {click}: Break 1 subroutine on this ice.").ActivationPlayer(PlayerSide.Runner).Tag(AbilityTag.Icebreaking));

            CardDefinitionUtilities.IcebreakingInstruction
            (
                icebreakerAbility.AbilityCondition(data => data.SourceCard == data.GameState.EncounteredIce), 1
            )
            .Instruction()
            .Effects(data =>
                new ModifyClicksAllottedNextTurnEffect(PlayerSide.Corporation, 1)
            );

            Subroutine_Damage(2, DamageType.Core, preventable: true);

            // The chained instructions run in order, so the trash resolves before the Corp gains 3
            // credits.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("Trash 1 installed Runner card. The Corp gains 3{credit}.").Instruction(),
                                                           data => data.GameState.Rig)
                                   .Effects(data => new TrashEffect(data.GetTarget()))
                                   .Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 3));

            Subroutine_EndTheRun();
        }

    }

}
