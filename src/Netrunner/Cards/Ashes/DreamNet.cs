/*
 * On the turn's first successful run, recognised by no successful RunEndRecord in the turn
 * history, the runner draws a card. A credit follows only if total base link is at least 2 or the
 * identity has the Digital subtype.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class DreamNet : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition(data => data.GameState.TurnHistory.None<RunEndRecord>(rer => rer.SuccessState == RunSuccessState.Successful))
                .Instruction().Effects(data => new DrawCardsEffect(PlayerSide.Runner, 1))
                .Instruction().InstructionCondition(data => data.GameState.GetTotalBaseLink() >= 2 || data.GameState.RunnerId.GetFinalSubtypes().Contains(Subtype.Digital))
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 1));
        }
    }
}
