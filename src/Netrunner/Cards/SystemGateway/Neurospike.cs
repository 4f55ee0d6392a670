/*
 * A play effect that deals net damage equal to the summed agenda points of the AgendaScoredRecords
 * in the turn history. For example, agendas worth 2 and 3 deal 5.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6127
    public class Neurospike : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().Effects(data => new DamageEffect(data.GameState.TurnHistory.OfType<AgendaScoredRecord>().Sum(a => a.CardInScorePile.Info.AgendaPoints), DamageType.Net));
        }
    }
}
