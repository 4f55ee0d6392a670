/*
 * Sets up an identity whose optional ability may draw the Runner 1 card at the end of the Runner's
 * turn. It fires only when the grip count used for reveals and trashes equals the number of cards
 * in HQ's hand.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Markone
{
    public class LatEthicalFreelancer : CardRules
    {

        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd)
                .TriggerCondition(data => data.GameState.GripCountForRevealOrTrash == data.GameState.HQ.Hand.Count)
                .Optional()
                .Instruction().Effects(data => new DrawCardsEffect(PlayerSide.Runner, 1));
        }

    }

}
