/*
 * Lowers a program or hardware card's cost by 1 while turn history holds no program or hardware
 * install; otherwise the modifier returns 0.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class KateMacMcCaffreyDigitalTinker : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new ModifyCardCostState(pData => pData.CardToModify.IsProgramOrHardware && pData.GameState.TurnHistory.None<InstallRecord>(ir => ir.InstalledCard.IsProgramOrHardware) ? -1 : 0));
        }
    }
}
