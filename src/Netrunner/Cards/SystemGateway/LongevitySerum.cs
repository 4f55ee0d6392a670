/*
 * When this agenda is scored, the Corp trashes any number of cards from HQ, then picks up to three
 * cards from Archives to shuffle into R&D. The two choices use separate target groups, 0 and 1, so
 * each effect reads only its own selection.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Agenda
    public class LongevitySerum : CardRules
    {
        public override void OnInstantiate()
        {
            // Min 0 with Max equal to the hand size lets the Corp trash nothing or the whole hand.
            // The Archives pick is capped at min(3, discard count), so with 2 cards in Archives at
            // most 2 can be chosen, and zero is allowed.
            AddTriggeredAbility( EventTrigger.OnScore )
                .Instruction()
                .Targets( data =>
                    new TargetDefinition
                    {
                        GroupIndex = 0,
                        ChoosingPlayer = PlayerSide.Corporation,
                        Min = 0,
                        Max = data.GameState.HQ.Hand.Count,
                        ValidTargets = data.GameState.HQ.Hand.ToList()
                    } )
                .Effects( data => new TrashEffect( data.GetTargetList( 0, 0 ) ) )
                .Instruction()
                .Targets( data =>
                    new TargetDefinition
                    {
                        GroupIndex = 1,
                        ChoosingPlayer = PlayerSide.Corporation,
                        Min = 0,
                        Max = Math.Min( 3, data.GameState.Archives.Discard.Count ),
                        ValidTargets = data.GameState.Archives.Discard.ToList()
                    } )
                .Effects( data =>
                    new ShuffleCardsIntoZoneEffect( data.GetTargetList( 1 ), CardInstanceZoneType.RnD ) );
        }
    }
}
