/*
 * Defines a card that reacts whenever another card that is ICE is rezzed. It offers a
 * resolution-time choice to install one resource or piece of hardware from the grip.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Elevation
{
    public class BarryBazWongTriMafVeteran : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherRezzed)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.Info.Type == CardType.ICE)
                .Instruction().ResolutionTimeActions(ModdedRTA, "You may install 1 resource or piece of hardware from your grip.");

            // Builds one InstallRunner action for each resource or hardware card the grip offers
            // for play or install. PassPriority is appended last, so declining is possible even
            // when no card qualifies.
            AvailableAction[] ModdedRTA(AbilityInvocationData data)
            {
                return data.GameState.GetGripForPlayOrInstall()
                    .Where(ci => ci.Info.Type == CardType.Resource || ci.Info.Type == CardType.Hardware).Select(ci => new AvailableAction()
                {
                    Type = PlayerActionType.InstallRunner,
                    Card1 = ci
                })
                    .Append(new AvailableAction() { Type = PlayerActionType.PassPriority })
                        .ToArray();
            }
        }
    }
}
