/*
 * At the start of its turn, if bad publicity exists, the Corporation may move one bad publicity
 * counter onto this card to gain 3 credits and draw 1.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.VantagePoint
{
    public class LuanaCampos : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).Optional().AbilityCondition(
                (data) => data.GameState.BadPublicity > 0).Instruction().Effects((data) =>
                    new RulesEffect[]
                    {
                        new MoveCounterEffect(1, CounterType.BadPublicity, null, data.SourceCard),
                        new GainCreditsEffect(PlayerSide.Corporation, 3),
                        new DrawCardsEffect(PlayerSide.Corporation, 1),
                    });

            // The condition keeps only the trash of this card itself while it holds counters. All
            // of them move back, so 2 counters on the card return 2 bad publicity to the
            // Corporation.
            AddTriggeredAbility(EventTrigger.OnOtherTrashed)
                .TriggerCondition((data) => data.TriggerParameters.OriginalCard == data.SourceCard && data.TriggerParameters.OriginalCard.BadPublicity > 0)
                .Instruction().Effects(
                    (data) => new MoveCounterEffect(
                        data.TriggerParameters.OriginalCard.BadPublicity, CounterType.BadPublicity, data.TriggerParameters.OriginalCard, PlayerSide.Corporation));
        }
    }
}
