/*
 * The Runner picks one piece of ice from all ice. The effect then creates a turn-scoped subtype
 * state bound to that target, whose function supplies Sentry, Code Gate and Barrier.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Tinkering : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddPlayAbility().Instruction(),
                                                             data => data.GameState.GetAllIce())
            .Effects(data => new StateCreationEffect(new ModifyCardSubtypeState(pData =>
                                                                                {
                                                                                    // The function compares the state's source with the
                                                                                    // card being modified. On a mismatch it returns
                                                                                    // default, which is null for the list.
                                                                                    if (pData.CardSource != pData.CardToModify)
                                                                                    {
                                                                                        return default;
                                                                                    }

                                                                                    // Only a matching card gets this three-subtype list.
                                                                                    return new
                                                                                        List<
                                                                                            Subtype>
                                                                                        () { Subtype.Sentry,
                                                                                            Subtype.CodeGate,
                                                                                            Subtype.Barrier };
                                                                                }, data.GetTarget()),
                                                     RulesScope.Turn));
        }
    }
}
