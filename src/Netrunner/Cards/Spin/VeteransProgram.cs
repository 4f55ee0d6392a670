/*
 * Scoring lets the Corporation remove 2 bad publicity; being optional, the trigger can be
 * declined.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class VeteransProgram : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore).Optional().Instruction().Effects((data) => new LoseBadPublicityEffect(2));
        }
    }
}
