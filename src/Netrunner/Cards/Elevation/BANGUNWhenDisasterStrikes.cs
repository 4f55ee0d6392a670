/*
 * Defines a card that lets the Corporation install agendas face up. When such an agenda is
 * accessed while installed, the Runner takes 2 meat damage and 1 tag.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation
{
    public class BANGUNWhenDisasterStrikes : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new CanInstallAgendasFaceupState());
            
            // All three checks must hold. An agenda accessed in HQ or R&D, or installed face down,
            // does not trigger this.
            AddTriggeredAbility(EventTrigger.OnOtherAccessed).TriggerCondition(data => data.TriggerParameters.SubjectCard.Info.Type == CardType.Agenda
            && data.TriggerParameters.SubjectCard.Zone == CardInstanceZoneType.CorpInstalled 
            && data.TriggerParameters.SubjectCard.CardState == CardState.FaceUp).Instruction().Effects(
            data => new RulesEffect[] 
                { new DamageEffect(2, DamageType.Meat), new TagsEffect(1) });
        }
    }
}
