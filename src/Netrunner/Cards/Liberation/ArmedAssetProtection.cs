/*
 * Play rules for an operation that gains the Corp credits in three steps. It gives 3 credits
 * outright, then 1 per distinct card type among face-up Archives cards, then 2 more if any of
 * those face-up cards is an agenda.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class ArmedAssetProtection : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility()
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 3))
                .Instruction()
                .Effects(data => new GainCreditsEffect(
                    PlayerSide.Corporation,
                    data.GameState.Archives.Discard
                        .Where(c => c.CardState == CardState.FaceUp)
                        .Select(c => c.Info.Type)
                        .Distinct()
                        .Count()
                ))
                .Instruction()
                .Effects(data => {
                    if (!data.GameState.Archives.Discard.Where(c => c.CardState == CardState.FaceUp).Any(c => c.Info.Type == CardType.Agenda))
                    {
                        return null;
                    }
                    return new GainCreditsEffect(PlayerSide.Corporation, 2);
                })
                ;
        }
    }
}
