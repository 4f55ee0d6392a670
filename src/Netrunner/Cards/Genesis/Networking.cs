/*
 * Removes 1 tag, then offers to let the player pay 1 credit to return this card to the grip.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Networking : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility()
                .Instruction().Effects(data => new RemoveTagEffect(1))
                .Instructions_NestedCostCredits_Effect(1, data => new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.Grip, false));
        }
    }
}
