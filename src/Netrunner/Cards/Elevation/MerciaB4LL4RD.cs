/*
 * At the end of the Corporation's action phase, offers to install one ICE from HQ at 1 credit
 * less, then moves this card to the server that got it. The second instruction reads the first
 * one's result from the resolution history.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Elevation
    {
        /// <summary>Mercia B4LL4RD (Elevation 078)</summary>
        public class MerciaB4LL4RD : CardRules
        {
            public override void OnInstantiate()
            {
                // The move happens only when an install record exists; Single expects exactly one
                // install, which the single-action offer produces.
                AddTriggeredAbility(EventTrigger.OnCorpActionPhaseEnd)
                    .Instruction().ResolutionTimeActions(InstallIceFromHqRTA)
                    .Instruction().InstructionCondition(data => data.ResolutionHistory.Any<InstallRecord>())
                    .Effects(data => new MoveCardsEffect(data.SourceCard, data.ResolutionHistory.OfType<InstallRecord>().Single().TargetServer));

                // Builds one install action per ICE in HQ, each with a -1 credit modifier, plus a
                // pass action. Example: two ICE in hand give three choices, so declining installs
                // nothing and the move is skipped.
                AvailableAction[] InstallIceFromHqRTA(AbilityInvocationData data)
                {
                    return data.GameState.HQ.Hand.Where(ci => ci.Info.Type == CardType.ICE)
                        .Select(ci => new AvailableAction()
                        {
                            Type = PlayerActionType.InstallCorp,
                            Card1 = ci,
                            CreditCostModifier = -1
                        }).Append(new AvailableAction {Type = PlayerActionType.PassPriority}).ToArray()
                    ;
                }
            }
        }
    }
}
