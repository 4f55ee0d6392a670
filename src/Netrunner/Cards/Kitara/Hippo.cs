/*
 * Gives an optional trigger on a broken subroutine that passes only when all subroutines are
 * broken and the broken card is the last ice in the current server's list. It also needs the turn
 * history to have no all-broken record marked outermost. Paying by removing this card from the
 * game trashes that ice.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Kitara
{
    public class Hippo : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_NestedCost(
                AddTriggeredAbility(EventTrigger.OnSubroutineBroken)
                .TriggerCondition(data =>
                {
                    if (!data.GameState.AllSubroutinesBroken())
                        return false;

                    // Checked before reading the server's Ice list, so outside a run the trigger
                    // does not fire.
                    if (data.GameState.CurrentServer == null)
                        return false;

                    if (data.TriggerParameters.SubjectCard != data.GameState.CurrentServer.Ice.Last())
                        return false;
                    
                    if (data.GameState.TurnHistory.Any<AllSubroutinesBrokenRecord>(s => s.WasOutermost))
                        return false;

                    return true;
                }).Optional(),
                data => Costs.REMOVE_THIS_FROM_GAME
            ).IfPaid().Instruction()
            .Effects(data => new TrashEffect(data.TriggerParameters.SubjectCard));
        }
    }
}
