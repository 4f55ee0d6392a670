/*
 * On each OnOtherScored event, offers the Corp either an install of one card from HQ or Archives
 * that ignores install costs, or a pass.
 */
using Netrunner.Protocol;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.SanSan
{
    public class TeamSponsorship : CardRules
    {
        public override void OnInstantiate()
        {
            AvailableAction[] RTAs(AbilityInvocationData data)
            {
                // Collects HQ hand and then Archives discard into one list, turning each card into
                // an InstallCorp action with IgnoreInstallCosts set. A pass is always appended, so
                // if both are empty, only passing is offered.
                var cardsToConsider = new List<CardInstance>();

                var gs = data.GameState;
                cardsToConsider.AddRange(gs.HQ.Hand);
                cardsToConsider.AddRange(gs.Archives.Discard);
                return cardsToConsider
                    .Select(ci => new AvailableAction
                    {
                        Type = PlayerActionType.InstallCorp,
                        Card1 = ci,
                        IgnoreInstallCosts = true
                    })
                    .Append(new AvailableAction { Type = PlayerActionType.PassPriority })
                    .ToArray();

            }
            AddTriggeredAbility(EventTrigger.OnOtherScored)
                .Instruction().ResolutionTimeActions(RTAs, "You may install 1 card from HQ or Archives, ignoring install costs.");
        }
    }
}
