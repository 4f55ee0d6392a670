/*
 * A card that must be hosted on ice and gives the Runner 2 credits on each successful run whose
 * current target is the server of the hosting ice.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;

namespace Netrunner.Cards.VantagePoint
{
    public class Stowaway : CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            return target.Info.Type == CardType.ICE;
        }

        public override void OnInstantiate()
        {
            // Hosting is mandatory, and CanBeInstalledToHost limits the valid hosts to ice.
            RequiresHost = true;

            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition(data => data.TriggerParameters.SubjectRun.CurrentTarget == data.SourceCard.HostParent.Server)
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 2));
        }
    }
}
