/*
 * When the card is accessed while installed, the corp may pay 3 credits to deal core damage equal
 * to the number of ICE protecting its server.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class EdgeofWorld : CardRules
    {
        public override void OnInstantiate()
        {
            // Accesses outside the CorpInstalled zone fail the condition, so Server is read only
            // for installed copies; a server with no ICE gives 0 damage.
            AddTriggeredAbility(EventTrigger.OnAccessed)
                .Optional()
                .TriggerCondition(data => data.SourceCard.Zone == CardInstanceZoneType.CorpInstalled)
                .Instruction_NestedCreditCost(3)
                .IfPaid()
                .Instruction().Effects(data => new DamageEffect(data.SourceCard.Server.Ice.Count, DamageType.Core));
        }
    }
}
