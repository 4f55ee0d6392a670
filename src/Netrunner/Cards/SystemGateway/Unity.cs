/*
 * Code gate breaker whose pump costs 1 credit but scales with the board.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Icebreaker
    public class Unity : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility( 1, 1, Subtype.CodeGate );

            // Each use adds an encounter-long strength state that raises only this card by the
            // installed icebreaker count, read when the strength is computed. With 2 icebreakers
            // installed, each use gives +2.
            AddPaidAbility( Costs.FromCredits( 1 ) )
                .Description( "+1 strength for each installed icebreaker" ).Tag( AbilityTag.Pump )
                .Instruction().Effects( data => new StateCreationEffect(
                    new ModifyCardStrengthState( pData =>
                            pData.SourceAbility.Data.SourceCard == pData.CardToModify
                                ? pData.GameState.InstalledIcebreakers().Count
                                : 0 ),
                    RulesScope.Encounter ) );
        }
    }
}
