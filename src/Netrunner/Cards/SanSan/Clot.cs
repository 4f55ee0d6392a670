/*
 * Stops the Corp scoring any agenda that has an install record in this turn's history, and trashes
 * itself whenever a virus purge fires.
 */
using Netrunner.Protocol;
using Newtonsoft.Json;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.SanSan
{
    public class Clot : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new CannotScoreAgendasState(pData =>
            {
                return pData.GameState.TurnHistory
                        .Any<InstallRecord>(r => r.InstalledCard == pData.CardToScore);
            }));

            AddTriggeredAbility(EventTrigger.OnPurgeVirus).Instruction().Effects(data => new TrashEffect(data.SourceCard));
        }
    }
}
