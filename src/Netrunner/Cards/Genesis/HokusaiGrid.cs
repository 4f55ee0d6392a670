/*
 * After a successful run on the server this card is in, 1 net damage is dealt.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class HokusaiGrid : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(data => { return data.SourceCard.Server == data.GameState.CurrentServer; }).Instruction()
                .Effects(_ => { return new DamageEffect(1, DamageType.Net); });
        }
    }
}
