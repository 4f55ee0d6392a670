/*
 * Ice rules in three parts. At the start of the turn's first run, it may move itself to the server
 * the run targets. Its first subroutine optionally draws a card, then offers a free install of ice
 * from HQ onto any server but its own. Its second subroutine gives every ice +2 strength for the
 * rest of the run.
 */
using System.Collections.Generic;
using System.Linq;
using static Netrunner.Cards.Genesis.Bullfrog;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class Tributary : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(
                EventTrigger.OnRunBegin
                )
            .TriggerCondition(
                data => !data.GameState.TurnHistory.Any<RunStartRecord>() // this is the first run this turn
                )
            .Optional()
            .Instruction()
            .Effects(
                data => new MoveIceEffect(
                    data.SourceCard,
                    data.TriggerParameters.SubjectRun.CurrentTarget.InstanceID 
                    ));
            AddSubroutineAbility(
                "You may draw 1 card. You may install 1 piece of ice from HQ protecting another server, ignoring all costs."
                )
                .Instruction()
                .Instruction_OptionalEffect(
                    PlayerSide.Corporation,
                    "draw",
                    "Draw 1 card",
                    data => new DrawCardsEffect(PlayerSide.Corporation, 1),
                    data => data.GameState.RnD.Deck.Any()
                    )
                .Instruction()
                .ResolutionTimeActions(TributaryRTA);
                
                // ProhibitedServers excludes the server this ice is on, so the free install must
                // protect another server. Pass is appended so the Corp can decline.
                AvailableAction[] TributaryRTA(AbilityInvocationData data) =>
                    data.GameState.HQ.Hand
                        .Where(card => card.IsIce)
                        .Select(ci => new AvailableAction
                            {
                                Type = PlayerActionType.InstallCorp,
                                Card1 = ci,
                                IgnoreAllCosts = true,
                                ProhibitedServers = new List<Server> { data.SourceCard.Server }
                            }
                        )
                        .Append(new AvailableAction {
                            Type = PlayerActionType.PassPriority
                        })
                        .ToArray();

            AddSubroutineAbility(
                "Each piece of ice gets +2 strength for the remainder of this run."
                )
            .Instruction()
            .Effects(data => new StateCreationEffect(
                new ModifyCardStrengthState(
                    pData => pData.CardToModify.IsIce ? 2 : 0
                ),
                RulesScope.Run,
                null
            ));
        }
    }
}
