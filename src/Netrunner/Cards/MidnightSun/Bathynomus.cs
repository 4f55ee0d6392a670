using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Bathynomus : CardRules
    {
        public override void OnInstantiate()
        {
            // +3 strength only while installed protecting Archives; elsewhere the modifier is 0.
            StaticAbility_ModifyOwnStrength((pData) => pData.CardSource.Server == pData.GameState.Archives ? 3 : 0);

            Subroutine_Damage(3, DamageType.Net, true);
        }
    }
}
