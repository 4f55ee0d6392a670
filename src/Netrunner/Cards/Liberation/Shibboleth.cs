/*
 * An icebreaker for code gates that has its own strength cut by 2 under a static ability marked
 * Threat(4).
 */
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Liberation
    {
        //Shibboleth(Liberation 075)
        public class Shibboleth : CardRules
        {
            public override void OnInstantiate()
            {
                // The modifier compares the source with the card being modified, so only this card
                // loses 2 strength; the Threat(4) mark decides when it applies.
                AddStaticAbility(card => new ModifyCardStrengthState(pData => pData.CardSource == pData.CardToModify ? -2 : 0))
                    .Threat(4);

                // The pump below is how lost strength is won back during an encounter.
                StandardIcebreakingAbility(1, 1, Subtype.CodeGate);
                StandardPumpAbility(2, 2, RulesScope.Encounter);                
            }
        }
    }
}
