/*
 * On score or steal, deals 2 net damage.
 */
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Liberation
    {
        //Fujii Asset Retrieval(Liberation 087)
        public class FujiiAssetRetrieval : CardRules
        {
            public override void OnInstantiate()
            {
                // Both events share the one damage instruction.
                AddTriggeredAbility(EventTrigger.OnScore, EventTrigger.OnStolen)
                    .Instruction_Damage(2, DamageType.Net);
            }
        }
    }
}
