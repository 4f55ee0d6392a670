/*
 * Defines an operation. The Corp picks a central server, and the Runner may run on it or pass. If
 * no run was started, the card moves to the Corp's score pile, where it is worth 1 point. The
 * Runner cannot jack out while the card is still in the play zone.
 */
using Netrunner.Cards.Core;
using Netrunner.Protocol;
using Newtonsoft.Json;
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.SanSan
{
    public class AnOfferYouCantRefuse : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility()
              .Instruction()
              .Choice(data => new SelectServerRequest
              {
                  DecidingPlayer = PlayerSide.Corporation,
                  OptionIds = data.GameState.Servers
                    .Where(s => s is CentralServer)
                    .Select(s => s.InstanceID).ToList(),
                  EnabledOptions = data.GameState.Servers.Select(s => true).ToList()
              })
                .Instruction().ResolutionTimeActions(PlayerSide.Runner, data =>
                {
                    return new AvailableAction[]
                    {
                        new AvailableAction
                        {
                            // GetChosenServer reads the Corp's server choice from the earlier
                            // instruction, so this action list must come after the
                            // SelectServerRequest.
                            Server = data.GetChosenServer(),
                            Type =  PlayerActionType.Run
                        },
                        new AvailableAction
                        {
                            Type = PlayerActionType.PassPriority
                        }
                    };
                }).Instruction().InstructionCondition(data => data.ResolutionHistory.None<RunStartRecord>()) // Only if they didn't start a run
                .Effects(data => new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.CorpScorePile));

            // The jack-out lock depends on this card's own zone. It lasts only while the operation
            // stays in the event/operation play zone.
            AddStaticAbility(card => new CannotJackOutState(pd => pd.CardSource.Zone == CardInstanceZoneType.EventOpPlayZone));

            // Returns 1 only for this same card while it is in the Corp score pile. For example,
            // the copy still in the play zone contributes 0.
            AddStaticAbility_AlwaysActive(card => new ModifyAgendaPointState(pData =>
            {
                if (pData.CardSource != pData.CardToModify || pData.CardSource.Zone != CardInstanceZoneType.CorpScorePile)
                    return 0;

                return 1;
            }));
        }
    }
}
