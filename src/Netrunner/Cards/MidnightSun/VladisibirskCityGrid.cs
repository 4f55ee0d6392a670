/*
 * Makes this card advanceable and gives it a once-per-turn ability, paid with 2 advancement
 * tokens, that puts two advancement counters on another card in the root of its own server.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.MidnightSun
{
    public class VladisibirskCityGrid : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();

            Ability oncePerTurnAbility = AddPaidAbility( new Costs { AdvancementTokens = 2 } )
                .Description(
                    "Place 2 advancement counters on another card in the root of this server that you can advance. Use this ability only once per turn." )
                .OncePerTurn()
                .Instruction();

            // Only root cards whose final state allows advancing qualify, and comparing against
            // data.SourceCard stops this card from choosing itself.
            oncePerTurnAbility.Targets_CorpPicksOneOf( data =>
                data.SourceCard.Server.Root.Where( rootCard =>
                        rootCard.GetFinalCanBeAdvanced() &&
                        rootCard != data.SourceCard ) );

            oncePerTurnAbility.Effects( data => new MoveCounterEffect( 2, CounterType.Advancement, null, data.GetTarget() ) );
        }
    }
}
