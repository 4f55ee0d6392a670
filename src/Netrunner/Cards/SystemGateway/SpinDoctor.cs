/*
 * Asset that draws the Corp 2 cards when rezzed and can be removed from the game to send Archives
 * cards back to R&D.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Asset
    public class SpinDoctor : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility( EventTrigger.OnRez ).Instruction()
                .Effects( data => new DrawCardsEffect( PlayerSide.Corporation, 2 ) );

            // The condition requires a non-empty Archives because Min is 1. The chosen one or two
            // cards are moved into R&D first, and then R&D is shuffled, so the moved cards end up
            // mixed in.
            AddPaidAbility( Costs.REMOVE_THIS_FROM_GAME ).Description( "Shuffle up to 2 cards from Archives into R&D." )
                .AbilityCondition( data => data.GameState.Archives.Discard.Count() > 0 ).Instruction()
                .Targets( data =>
                    new TargetDefinition
                    {
                        ChoosingPlayer = PlayerSide.Corporation,
                        Min = 1,
                        Max = 2,
                        ValidTargets = data.GameState.Archives.Discard.ToList()
                    } ).Effects( data =>
                    new RulesEffect[]
                    {
                        new MoveCardsEffect( data.GetTargetList(), CardInstanceZoneType.RnD, false),
                        new ShuffleEffect( CardInstanceZoneType.RnD )
                    } );
        }
    }
}
