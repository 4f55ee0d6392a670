/*
 * Defines ice that trashes itself after an agenda is scored or stolen from the server it protects.
 * It has two subroutines: give 1 tag unless the Runner pays 3 credits, and end the run if the
 * Runner is tagged.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation
{
    public class Lamplighter : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherScored, EventTrigger.OnOtherStolen)
                .TriggerCondition(AgendaCameFromThisServer)
                .Instruction().Effects((data) => new TrashEffect(data.SourceCard));

            CardDefinitionUtilities.Instruction_NestedCreditCost(AddSubroutineAbility("Give the Runner 1 tag unless they pay 3{credit}."), PlayerSide.Runner, 3)
                .IfNotPaid().Instruction().Effects((data) => new TagsEffect(1));

            AddSubroutineAbility("End the run if the Runner is tagged.")
                .Instruction().InstructionCondition(data => data.GameState.IsRunnerTagged())
                .Effects((_) => new EndTheRunEffect());
        }

        /// <summary>
        /// Decides by the agenda's last zone. An installed agenda must have been in this very
        /// server. For a central server, the previous zone must match it: R&amp;D, HQ or Archives.
        /// So an agenda stolen from HQ while this ice guards R&amp;D does not trigger the trash.
        /// </summary>
        private bool AgendaCameFromThisServer(AbilityInvocationData data)
        {
            var agendaScored = data.TriggerParameters.OriginalCard;
            var server = data.SourceCard.Server;
            if (agendaScored.LastZone == CardInstanceZoneType.CorpInstalled && agendaScored.LastServer == server)
                return true;
            if (server is RnD && agendaScored.LastZone == CardInstanceZoneType.RnD)
                return true;
            if (server is HQ && agendaScored.LastZone == CardInstanceZoneType.HQ)
                return true;
            if (server is Archives && agendaScored.LastZone == CardInstanceZoneType.Archives)
                return true;
            return false;
        }

    }
}
