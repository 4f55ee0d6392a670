/*
 * A program that must be hosted on ice. It gains one virus counter when installed and at the start
 * of each Runner turn. It can spend one hosted counter to break one subroutine, but only while its
 * host is the ice being encountered.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6144
    public class Botulus : CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            // Only ice can host this card; any other card type is refused.
            return target.Info.Type == CardType.ICE;
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;
            AddTriggeredAbility(EventTrigger.OnInstall, EventTrigger.OnRunnerTurnBegin).AutoTrigger(AutoTriggerStep.AccumulateCreditsAndCounters).Instruction()
            .Effects(data => new PlaceVirusCounterEffect(1));

            // The virus-counter cost is paid from this card's own counters, so with none left the
            // break can't be paid.
            var a = CardDefinitionUtilities.IcebreakingConditions(AddPaidAbility(new Costs() { VirusCounters = 1 }).Description("Break 1 subroutine on host ice.").Tag(AbilityTag.Icebreaking));
            CardDefinitionUtilities.IcebreakingInstruction(
                a.AbilityCondition(data => data.SourceCard.HostParent == data.GameState.EncounteredIce), 1)
            .AutoBreak(1);
        }
    }
}
