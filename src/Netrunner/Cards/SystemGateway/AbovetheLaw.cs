/*
 * When this agenda is scored, the Corp may trash one card from the Runner's rig whose type is
 * Resource; the whole trigger is optional.
 */
using System.Linq;
using Netrunner.Engine;
using UnityEngine;

namespace Netrunner.Cards.SystemGateway
{
    // Agenda
    public class AbovetheLaw : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility( EventTrigger.OnScore ).Optional()
                .Instruction()
                .Targets_CorpPicksOneOf( data =>
                    data.GameState.Rig.Where(
                        c => c.Info.Type == CardType.Resource ) )
                .Effects( data =>
                    new TrashEffect( data.GetTarget() ) );
        }
    }
}
