using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Akhet : CardRules
    {
        // The Corp may advance this ice when it is installed or the Runner approaches it.
        // While this ice has 3 or more hosted advancement tokens, it gets +3 [Strength] and is no longer subject to its "1 breaker" ability.
        // [Subroutine] The Corp gains 1 [Credits]. The Corp places 1 advancement token on a card that they can advance.
        // [Subroutine] End the run.      
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();
            // The strength bonus is all or nothing: 0 to 2 tokens give +0, while 3 or 5 give +3.
            StaticAbility_ModifyOwnStrength((pData) => pData.CardSource.AdvancementTokens >= 3 ? 3 : 0);

            // Normally, the akhet is subject to the effects described in the "Afshar" template.
            // While the akhet has 3 or more hosted advancement tokens, the ice won't be subject to those effects.

            // To model this in a generic manner, we can specify that throughout the length of it being
            // approached, it has a MaxSubBreaksFromSetState that can only break 1 subroutine.

            MaxSubBreaksFromSetState onlyBreakOneSubWhenThreeAdv = new MaxSubBreaksFromSetState((pData) =>
            {
                // Breaks on other ice are never capped by this state.
                if (pData.IceWithSubroutine != pData.CardSource)
                {
                    return null;
                }
                // At 3 or more tokens, null lifts the cap, so the same threshold ends both the cap
                // and the strength bonus.
                if (pData.IceWithSubroutine.AdvancementTokens >= 3)
                {
                    return null;
                }
                // Only subroutines that are both current and printed are capped; subroutines
                // gained from other effects can still be broken.
                var setOfTheseSubs = Enumerable.ToList(pData.CardSource.GetFinalSubroutines().Intersect(pData.CardSource.CardRules.GetPrintedSubroutines()));
                return new List<MaxSubBreaksFromSet>()
                {
                    new MaxSubBreaksFromSet()
                    {
                        MaxToBreak = 1,
                        SubsInSet = setOfTheseSubs
                    }
                };

            });

            AddStaticAbility((CardInstance card) =>
            {
                return onlyBreakOneSubWhenThreeAdv;
            }
            );

            // The credit is gained first, then the Corp picks the token's target from every
            // installed card.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("The Corp gains 1{credit}. The Corp places 1 advancement token on an installed card.")
                .Instruction().Effects((data) =>
                {
                    return new GainCreditsEffect(PlayerSide.Corporation, 1);
                })
                .Instruction(), data => data.GameState.GetInstalledCards())
                                .Effects((data) =>
                                {
                                    return new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTarget());
                                });



            Subroutine_EndTheRun();



        }
    }

}
