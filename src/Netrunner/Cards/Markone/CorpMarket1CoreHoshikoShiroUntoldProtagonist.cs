/*
 * Sets up a dual-faced Runner identity that flips based on whether any card was accessed during
 * the Runner's turn. The front side, at turn end after an access, gives the Runner 2 credits and
 * flips. The flip side draws 1 card and loses 1 credit at each turn start, and flips back at a
 * turn end with no access.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Markone
{
    public class HoshikoShiroUntoldProtagonist : CardRules
    {

        public override void OnInstantiate()
        {
            AddFlipSideRules<HoshikoShiroUntoldProtagonist_FlipSide>();

            AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd).AbilityCondition(data => data.GameState.TurnHistory.Any<CardAccessedRecord>())
                .Instruction().Effects(data => new RulesEffect[] { new GainCreditsEffect(PlayerSide.Runner, 2),
                                                                   new FlipDualFaceCardEffect(data.SourceCard) });
        }

        private class HoshikoShiroUntoldProtagonist_FlipSide : CardRules
        {

            public override void OnInstantiate()
            {
                // Auto-triggers at the lose-credits step, and the draw is listed before the credit
                // loss.
                AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).AutoTrigger(AutoTriggerStep.LoseCredits).Instruction()
                    .Effects(data => new RulesEffect[] { new DrawCardsEffect(PlayerSide.Runner, 1), new LoseCreditsEffect(PlayerSide.Runner, 1) });

                // This is the opposite condition to the front side, so each turn end can flip the
                // card in only one direction.
                AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd).AbilityCondition(data => !data.GameState.TurnHistory.Any<CardAccessedRecord>())
                    .Instruction().Effects(data => new FlipDualFaceCardEffect(data.SourceCard));
            }

        }

    }

}
