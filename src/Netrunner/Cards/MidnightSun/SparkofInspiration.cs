/*
 * Defines one card's rules: a play ability in three steps. It sets aside cards from the top of the
 * Stack through the first program. It then offers to install a set-aside program for 10 credits
 * less. Finally it moves all set-aside cards back to the Stack and shuffles it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class SparkofInspiration : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction()
                .Effects((data) => 
                {
                    var targets = new List<CardInstance>();
                    // Cards are taken in Stack order, and the first program is included before the
                    // loop breaks. If there is no program, the whole Stack is set aside.
                    foreach (var gsCard in data.GameState.Stack)
                    {
                        targets.Add(gsCard);
                        if(gsCard.IsProgram)
                            break;
                    }

                    return new MoveCardsEffect(targets, CardInstanceZoneType.SetAside);
                })
                .Instruction()
                .ResolutionTimeActions(SparkRTA)
                .Instruction()
                .Effects((data) =>
                {
                    // This runs after the install choice, so the program installed from SetAside
                    // is no longer there. The other cards go back and are shuffled in.
                    return new RulesEffect[]
                        { 
                        new MoveCardsEffect(data.GameState.SetAside, CardInstanceZoneType.Stack),
                        new ShuffleEffect(CardInstanceZoneType.Stack)
                        };
                });
        }

        /// <summary>
        /// Offers one install action for each set-aside program, each 10 credits cheaper, plus a
        /// PassPriority action so the Runner can decline.
        /// </summary>
        private AvailableAction[] SparkRTA(AbilityInvocationData data)
        {
            return data.GameState.SetAside.Where(ci => ci.IsProgram).Select(ci => new AvailableAction()
            {
                Type = PlayerActionType.InstallRunner,
                Card1 = ci,
                CreditCostModifier = -10
            }).Append(new AvailableAction() { Type = PlayerActionType.PassPriority }).ToArray();
        }
    }
}
