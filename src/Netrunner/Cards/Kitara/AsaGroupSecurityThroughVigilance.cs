/*
 * Reacts to the Corporation installing another card that is not an agenda, but only while the turn
 * history holds no Corporation install record. It then offers to install a non-agenda card from HQ
 * into that same server, or to pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Kitara
{
    public class AsaGroupSecurityThroughVigilance : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherCorpCardInstalled)
                .TriggerCondition(data =>
                {
                    return data.TriggerParameters.SubjectCard.Info.Type != CardType.Agenda &&
                        data.GameState.TurnHistory.None<InstallRecord>(ir => ir.InstalledCard.Info.Side == PlayerSide.Corporation);

                })
                .Instruction()
                .ResolutionTimeActions(AsaGroupSecurityThroughVigilanceRTA, null);
        }

        private AvailableAction[] AsaGroupSecurityThroughVigilanceRTA(AbilityInvocationData data)
        {
            // Each non-agenda HQ card becomes one install option aimed at the triggering card's
            // server, so a hand of only agendas yields no install options.
            List<AvailableAction> RTAs = new List<AvailableAction>(data.GameState.HQ.Hand.Where(handCard => handCard.Info.Type != CardType.Agenda)
                .Select(nonAgenda => new AvailableAction
                {
                    Type = PlayerActionType.InstallCorp,
                    Server = data.TriggerParameters.SubjectCard.Server,
                    Card1 = nonAgenda
                }));

            // Pass is always added, so the list is never empty and the player can decline.
            RTAs.Add(new AvailableAction
            {
                Type = PlayerActionType.PassPriority
            });

            return RTAs.ToArray();

        }
    }
}
