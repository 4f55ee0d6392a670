/*
 * On score, two instructions run in order: the Corporation takes 1 bad publicity, then gains 7
 * credits.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class HostileTakeover : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore).Instruction().Effects(_ => { return new BadPublicityEffect(1); }).Instruction().Effects(_ => { return new GainCreditsEffect(PlayerSide.Corporation, 7); });
        }
    }
}
