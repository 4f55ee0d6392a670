/*
 * Defines an event that lets the Runner install one resource from the grip at a reduced credit
 * cost, or pass.
 */
using Netrunner.Protocol;
using Newtonsoft.Json;
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.SanSan
{
    public class CareerFair : CardRules
    {
        public override void OnInstantiate()
        {
            AvailableAction[] CareerFairRTA(AbilityInvocationData data)
            {
                var cardsToConsider = data.GameState.GetGripForPlayOrInstall();

                // Builds one install action per playable resource, each with CreditCostModifier
                // -3, and always appends a pass. With no resources in the grip, only the pass is
                // offered.
                return cardsToConsider
                    .Where(ci => ci.Info.Type == CardType.Resource)
                    .Select(ci => new AvailableAction
                    {
                        Type = PlayerActionType.InstallRunner,
                        Card1 = ci,
                        CreditCostModifier = -3
                    })
                    .Append(new AvailableAction { Type = PlayerActionType.PassPriority })
                    .ToArray();
            }

            AddPlayAbility()
                .Instruction().ResolutionTimeActions(CareerFairRTA);
        }
    }
}
