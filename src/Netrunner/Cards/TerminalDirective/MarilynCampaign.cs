/*
 * Corporation card loaded with 8 credits when rezzed. At each corporation turn start it
 * automatically moves 2 of them to the corporation. It trashes itself once empty, and if trashed
 * while rezzed it may be moved back into R&D and R&D shuffled.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.TerminalDirective
{
    public class MarilynCampaign : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;

            LoadCredits(EventTrigger.OnRez, 8);

            WhenCreditsEmpty()
                .Instruction()
                .Effects(data => new RulesEffect[]
                {
                    new TrashEffect(data.SourceCard, false),
                });

            AddTriggeredAbility(EventTrigger.OnTrashed)
                .Optional()
                .TriggerCondition(data => data.TriggerParameters.OriginalCard.IsRezzed)
                .Instruction()
                .Effects(data => new RulesEffect[]
                {
                    new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.RnD, false),
                    new ShuffleEffect(CardInstanceZoneType.RnD)
                });

            // Runs in the GainCredits auto-trigger step; 8 credits last four turns: 8, 6, 4, 2,
            // then 0 sets off the empty-credits trash.
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
                .AutoTrigger(AutoTriggerStep.GainCredits)
                .Instruction()
                .Effects(data => new TakeCreditsFromCardEffect(PlayerSide.Corporation, 2, data.SourceCard));
        }
    }
}
