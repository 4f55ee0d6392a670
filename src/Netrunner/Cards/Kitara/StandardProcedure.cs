/*
 * Playable after a successful run last turn: the corporation names a card type, reveals its grip,
 * and gains 2 credits for each grip card of that type.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Kitara
{
    public class StandardProcedure : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.LastTurnHistory.SuccessfulRun());

            // The gain step reads the grip again and counts matches, so 3 matching cards among 5
            // revealed give 6 credits.
            AddPlayAbility()
                .Instruction()
                .Choice(data => new ChooseCardTypeRequest()
                {
                    DecidingPlayer = PlayerSide.Corporation
                })
                .Effects(data => new RevealEffect(PlayerSide.Corporation, data.GameState.GetGripForRevealOrTrash()))
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2 * data.GameState.GetGripForRevealOrTrash().Count(x => x.Info.Type == data.GetTypedDecision<ChooseCardTypeResponse>().Choice)));
        }
    }
}
