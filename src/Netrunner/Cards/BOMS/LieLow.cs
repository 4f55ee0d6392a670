/*
 * Defines a double event in which the Runner picks exactly one mode: draw 4 cards or remove up to
 * 2 tags.
 */
using System;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace  Netrunner.Cards.BOMS
{
    public class LieLow : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            // Maximum is min(2, current tags). With 1 tag the choice is 0 or 1, and with no tags
            // only 0 is allowed.
            CardDefinitionUtilities.Instruction_DrawCards( AddPlayAbility().Instruction().Modes().SelectionCount( 1 ).Mode( "Draw 4 cards." ), PlayerSide.Runner, 4 )
                .Mode( "Remove up to 2 tags." )
                .Instruction()
                .Choice( data => new NumericDecisionRequest() 
                    { Minimum = 0, Maximum = Math.Min(2, data.GameState.Tags), 
                      DecidingPlayer = PlayerSide.Runner } )
                .Effects( data => new RemoveTagEffect( data.GetNumericChoice() ) );
        }
    }
}
