using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class MarketResearch : CardRules
    {
        public override void OnInstantiate()
        {
            //  When you score Market Research while the runner is tagged, gain 1 agenda counter.
            AddTriggeredAbility(EventTrigger.OnScore).TriggerCondition((data) => data.GameState.IsRunnerTagged()).Instruction().Effects((data) => new PlaceAgendaCounterEffect(1));

            //  This agenda is worth 1 additional agenda point while it has an agenda counter.
            AddStaticAbility((card) => new ModifyAgendaPointState((pData) => pData.CardSource == pData.CardToModify && pData.CardSource.AgendaCounters > 0 ? 1 : 0));
        }
    }
}
