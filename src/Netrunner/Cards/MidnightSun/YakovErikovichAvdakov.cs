/*
 * Gives the Corp 2 credits when another card is trashed from the same server as this card, unless
 * a Corp install caused that trash.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.MidnightSun
{
    public class YakovErikovichAvdakov : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility( EventTrigger.OnOtherTrashed ).TriggerCondition( YakovErikovichAvdakovTriggerCondition ).Instruction().Effects( data => new GainCreditsEffect( PlayerSide.Corporation, 2 ) );
        }

        private bool YakovErikovichAvdakovTriggerCondition( AbilityInvocationData data )
        {
            var server = data.SourceCard.Server;

            // The comparison uses the server of the trashed card's OriginalCard with this card's
            // current server, rather than wherever the trashed card is now.
            bool trashedFromUninstalledServer = data.TriggerParameters.OriginalCard.Server == server;
            bool trashedFromInstallation = data.TriggerParameters.TrashReason == TrashReason.CorpInstall;

            return trashedFromUninstalledServer && !trashedFromInstallation;
        }
    }
}
