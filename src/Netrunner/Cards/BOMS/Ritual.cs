/*
 * Defines an event that draws the Runner one card per click still remaining, read inside the
 * effect lambda. With 2 clicks left, it draws 2.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;
using UnityEngine.Networking;

namespace  Netrunner.Cards.BOMS
{
    public class Ritual : CardRules
    {
        public override void OnInstantiate()
        {            
            AddPlayAbility()
            .Instruction()
                .Effects( data => new DrawCardsEffect( PlayerSide.Runner, 
                            data.GameState.GetRemainingClicks( PlayerSide.Runner ) ) );
        }
    }
}
