/*
 * On install and at the start of each Runner turn, the Runner may host one grip card face down
 * here and draw 1. This is offered only while fewer than 4 cards are hosted and the grip has a
 * card to pick. A free paid ability shuffles every hosted card into the stack and then trashes
 * this card.
 */
using Netrunner.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class ReadWriteShare : CardRules
    {
        public override void OnInstantiate()
        {
            // The count is checked before hosting, so at 3 hosted cards a fourth can still be
            // added, after which the trigger stops being offered.
            AddTriggeredAbility(EventTrigger.OnInstall, EventTrigger.OnRunnerTurnBegin)
                .Optional()
                .AbilityCondition(data => data.SourceCard.HostChildren.Count < 4)
                .AbilityCondition(data => data.GameState.GetGripForRevealOrTrash().Any())
                .Instruction()
                .Targets_RunnerPicksOneOf(data => data.GameState.GetGripForRevealOrTrash())
                .Effects(data => new RulesEffect[] 
                {
                    new HostCardEffect(data.GetTarget(), data.SourceCard, false, CardState.FaceDown),
                    new DrawCardsEffect(PlayerSide.Runner, 1)
                });

            // Hosted children are copied with ToList before the shuffle moves them, so the effect
            // works on a fixed list; the trash resolves in a later instruction after they are
            // gone.
            AddPaidAbility(Costs.NONE)
                .Instruction()
                .Effects(data => new ShuffleCardsIntoZoneEffect(data.SourceCard.HostChildren.ToList(), CardInstanceZoneType.Stack))
                .Instruction()
                .Effects(data => new TrashEffect(data.SourceCard));
        }
    }
}
