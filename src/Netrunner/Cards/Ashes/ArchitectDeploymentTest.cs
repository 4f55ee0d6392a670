using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Architect Deployment Test
    /// * Agenda {PointValues 3}
    /// Untranslated text from reference DB:  
    /// When you score this agenda, look at the top 5 cards of R&D. You may immediately install 1 of those cards in a
    /// central or remote server, ignoring all costs and placing 1 advancement token on the card being installed if it cannot otherwise be advanced. Then, shuffle R&D.
    /// </summary>
    public class ArchitectDeploymentTest : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore)
                .Instruction()
                .Effects(data => new LookAtCardEffect(data.GameState.RnDTop(5), PlayerSide.Corporation, false))
                .Instruction()
                .ResolutionTimeActions(ArchitectDeploymentTestRTA)
                .OnRta(
                    (data, aa) =>
                    {
                        data.Store("done", aa.Type == PlayerActionType.PassPriority);
                        data.Store("card_to_rez", aa.Card1);
                    })
                .Goto(data => data.Retrieve<bool>("done") ? "done" : "rez")
                .Instruction().Label("rez")
                .Effects(data => new RezEffect(data.Retrieve<CardInstance>("card_to_rez")))
                .Instruction().Label("done")
                .Effects(data => new ShuffleEffect(CardInstanceZoneType.RnD));

            AvailableAction[] ArchitectDeploymentTestRTA(AbilityInvocationData data)
            {
                AvailableAction[] validActions = data.GameState.RnDTop(5)
                    .Where(ci => ci.CorpInstallable)
                    .Select(ci => new AvailableAction()
                    {
                        Type = PlayerActionType.InstallCorp,
                        Card1 = ci,
                        IgnoreAllCosts = true
                    }).Append(new AvailableAction()
                    {
                        Type = PlayerActionType.PassPriority,
                    }).ToArray();
                return validActions;
            }
        }
    }
}
