/*
 * Scoring optionally removes 1 bad publicity from the Corporation, while having it stolen adds 1
 * bad publicity instead.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class CloneRetirement : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore).Optional().Instruction().Effects((data) => new LoseBadPublicityEffect(1));
            AddTriggeredAbility(EventTrigger.OnStolen).Instruction().Effects((data) => new BadPublicityEffect(1));
        }
    }
}
