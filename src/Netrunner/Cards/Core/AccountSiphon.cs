/*
 * Defines a play ability that runs HQ and, on a successful HQ run, registers a breach replacement
 * built by BreachReplacementGenerator. The replacement is optional. The Runner picks a number, the
 * Corporation loses that many credits, and the Runner gains twice as many and receives the 2 tags.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class AccountSiphon : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction_RunHQ()
            .LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun)
            .TriggerCondition(data => data.GameState.CurrentServer is HQ)
            .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }

        private Ability BreachReplacementGenerator()
        {
            return CreateBreachReplacementTrigger()
                    .Optional()
                    .Instruction()
                    .Choice(data =>
                            new Netrunner.Protocol.NumericDecisionRequest()
                            {
                                Minimum = 0,
                                Maximum = Math.Min(data.GameState.CorpCredits, 5),
                                DecidingPlayer = PlayerSide.Runner
                            }
                            )
                    .Effects(data => new RulesEffect[]
                                     {
                                         new LoseCreditsEffect(PlayerSide.Corporation, data.GetNumericChoice()),
                                         new GainCreditsEffect(PlayerSide.Runner, data.GetNumericChoice() * 2),
                                         new TagsEffect(2)
                                     });
        }
    }
}
