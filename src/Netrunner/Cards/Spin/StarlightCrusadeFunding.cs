/*
 * A static state removes all additional costs from events with the Double subtype, and the Runner
 * loses one click at the start of each of their turns.
 */
using Netrunner.Engine;
using System.Linq;
namespace Netrunner.Cards.Spin
{
    public class StarlightCrusadeFunding : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new IgnoreAllAdditionalCostsState(ci => ci != null && ci.Info.Type == CardType.Event && ci.GetFinalSubtypes().Contains(Subtype.Double)));
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).Instruction().Effects(data => new LoseClicksEffect(PlayerSide.Runner, 1));
        }
    }
}
