/*
 * Advanceable card that deals net damage equal to its advancement tokens plus 2 when accessed
 * while installed; for example, 3 tokens deal 5.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    public class UrticaCipher : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();

            AddTriggeredAbility( EventTrigger.OnAccessed )
                .TriggerCondition( data => data.SourceCard.Zone == CardInstanceZoneType.CorpInstalled )
                .Instruction().Effects( data =>
                    new DamageEffect( data.SourceCard.AdvancementTokens + 2, DamageType.Net ) );
        }
    }
}
