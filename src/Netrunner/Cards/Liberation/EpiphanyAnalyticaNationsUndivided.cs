/*
 * Builds power counters and spends them. Each time another card is stolen, and each time the
 * Runner trashes a Corporation card, this card gets 1 power counter. A paid ability costing one
 * click and one power counter shows the Corp the top 3 cards of R&D. It then offers to install one
 * of them for free, or pass.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class EpiphanyAnalyticaNationsUndivided : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(
                EventTrigger.OnOtherStolen
                )
                .Instruction_PlaceCountersOnThis(
                    CounterType.Power,
                    1
                );
            // Both parts must hold: the trash is attributed to the Runner and the trashed card
            // belongs to the Corporation.
            AddTriggeredAbility(
                EventTrigger.OnOtherTrashed
                )
                .TriggerCondition(data => data.TriggerParameters.IsTrashBySide(PlayerSide.Runner) && data.TriggerParameters.SubjectCard.Info.Side == PlayerSide.Corporation)
                .Instruction_PlaceCountersOnThis(
                    CounterType.Power,
                    1
                );

            var analyticaAbility = AddPaidAbility(
                new Costs {
                    Clicks = 1,
                    PowerCounters = 1
                })
                .Description("Look at the top 3 cards of R&D. You may install 1 of those cards.")
                .Instruction();
                analyticaAbility.Effects(data => new LookAtCardEffect(data.GameState.RnDTop(3), PlayerSide.Corporation))
                    .Instruction()
                    .ResolutionTimeActions(EpiphanyAnalyticaRTA);
                
            // Reads the looked-at cards back from CorpLookedAt, so the look effect must resolve
            // first. Single() expects exactly one entry there and throws otherwise. Pass is always
            // appended, so the Corp can decline to install.
            AvailableAction[] EpiphanyAnalyticaRTA(AbilityInvocationData data) =>
                data.GameState.CorpLookedAt.Values
                    .Single()
                    .Select(ci => new AvailableAction
                        {
                            Type = PlayerActionType.InstallCorp,
                            Card1 = ci,
                            IgnoreAllCosts = true
                        }
                    )
                    .Append(new AvailableAction {
                        Type = PlayerActionType.PassPriority
                    })
                    .ToArray();
        }
    }
}
