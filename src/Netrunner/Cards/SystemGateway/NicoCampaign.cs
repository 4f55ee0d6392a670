/*
 * Asset loaded with 9 credits on rez that pays the Corp 3 at each Corp turn start. When it runs
 * dry it is trashed and the Corp draws 1, so 9 credits give three payouts (9 to 6 to 3 to 0).
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Asset
    public class NicoCampaign : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;

            LoadCredits( EventTrigger.OnRez, 9 );
            WhenCreditsEmpty().Instruction().Effects( data => new RulesEffect[]
            {
                new TrashEffect( data.SourceCard ),
                new DrawCardsEffect( PlayerSide.Corporation, 1 )
            } );

            AddTriggeredAbility( EventTrigger.OnCorpTurnBegin ).AutoTrigger( AutoTriggerStep.GainCredits ).Instruction()
                .Effects( data =>
                    new TakeCreditsFromCardEffect( PlayerSide.Corporation, 3, data.SourceCard ) );
        }
    }
}
