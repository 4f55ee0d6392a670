/*
 * When another card is trashed and it is the card being accessed, the Runner gains 1 credit and
 * draws 1 card. This happens only while the turn history holds no TrashRecord with reason Access.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6136
    public class ReneLoupArcemontPartyAnimal : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherTrashed)
            .TriggerCondition(data => data.TriggerParameters.OriginalCard == data.GameState.AccessedCard &&
                                  data.GameState.TurnHistory.None<TrashRecord>(tr => tr.Reason == TrashReason.Access))
            .Instruction()
            .Effects(data => new RulesEffect[] { new GainCreditsEffect(PlayerSide.Runner, 1), new DrawCardsEffect(PlayerSide.Runner, 1) });
        }
    }
}
