/*
 * Corp event whose play ability gives the Corporation 2 clicks, with no condition or target.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class BioticLabor : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().Effects(data => new GainClicksEffect(PlayerSide.Corporation, 2));
        }
    }
}
