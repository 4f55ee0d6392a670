/*
 * Adds 1 base link. On install, it offers optional resolution-time actions: install another copy
 * from the stack, found by title, or pass. The stack is shuffled afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class RabbitHole : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new BaseLinkModifierStateEffect(1));
            AddTriggeredAbility(EventTrigger.OnInstall)
                .Instruction()
                .Optional()
                .ResolutionTimeActions(RabbitHoleRTA)
                .Instruction()
                .Effects(data => new ShuffleEffect(CardInstanceZoneType.Stack));

            // Builds one InstallRunner action per stack card titled exactly Rabbit Hole. The
            // appended PassPriority keeps the array non-empty even when no copies remain, so the
            // player can always stop.
            AvailableAction[] RabbitHoleRTA(AbilityInvocationData data)
            {
                return data.GameState.Stack
                    .Where(ci => ci.Info.Title == "Rabbit Hole")
                    .Select(ci => new AvailableAction
                    {
                        Type = PlayerActionType.InstallRunner, 
                        Card1 = ci
                    })
                    .Append(new AvailableAction
                    {
                        Type = PlayerActionType.PassPriority
                    })
                    .ToArray();
            }
        }
    }
}
