/*
 * Takes 1 strength away from the ice the Runner is encountering at the moment, checked against
 * GameState.EncounteredIce; no other card changes.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class IceCarver : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(cardInstance => new ModifyCardStrengthState(pData => pData.GameState.EncounteredIce == pData.CardToModify ? -1 : 0));
        }
    }
}
