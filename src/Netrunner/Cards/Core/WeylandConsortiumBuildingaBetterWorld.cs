/*
 * Gives the Corporation 1 credit whenever another played card has type Operation and final
 * subtypes that include Transaction.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class WeylandConsortiumBuildingaBetterWorld : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherPlayed)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.Info.Type == CardType.Operation && data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.Transaction))
                .Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 1));
        }
    }
}
