/*
 * Makes a card that must be hosted on ICE; when the runner passes that ICE, they may gain one
 * click, after which the card moves to the grip.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class Pichacao : CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            // Only ICE can host this card, which matters because RequiresHost makes a host
            // mandatory.
            return target.Info.Type == CardType.ICE;
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;
            // The condition ignores passes of any other ICE, and the click is granted before the
            // card leaves its host.
            AddTriggeredAbility(EventTrigger.OnIcePassed).TriggerCondition(data => data.TriggerParameters.SubjectCard == data.SourceCard.HostParent).Optional().Instruction().Effects(data => new GainClicksEffect(PlayerSide.Runner, 1))
                            .Instruction().Effects(data => new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.Grip, false));
        }
    }
}
