/*
 * Defines ice with two End the run subroutines that cannot be trashed while it is rezzed. The
 * prohibition covers only this card itself.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation
{
    public class Kessleroid : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new CannotTrashState(pData => pData.CardToTrash == pData.CardSource && pData.CardSource.IsRezzed)
            );
            Subroutine_EndTheRun();
            Subroutine_EndTheRun();
        }
    }
}
