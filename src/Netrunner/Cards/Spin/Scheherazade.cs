/*
 * Only programs may be hosted on this card, and the Runner gains one credit whenever another card
 * is installed with this card as its host parent.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.Spin
{
    public class Scheherazade : CardRules
    {
        public override bool CanHostCard(CardInstance thisCard, CardInstance context)
        {
            return context.Info.Type == CardType.Program;
        }
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherInstalled).AbilityCondition(data=>data.TriggerParameters.SubjectCard.HostParent == data.SourceCard).Instruction().Effects(data=> new GainCreditsEffect(PlayerSide.Runner, 1));
        }
    }
}
