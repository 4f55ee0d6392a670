/*
 * Defines a Runner event that runs any server. On a successful run, it registers a breach
 * replacement built by BreachReplacementGenerator.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class ExploratoryRomp : CardRules
        {
            public override void OnInstantiate()
            {
                CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility());
                AddTriggeredAbility(new[]{EventTrigger.OnSuccessfulRun})
                    .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
            }

            /// <summary>
            /// The Runner picks one card with advancement tokens that sits in the root of, or
            /// protects, the current server. A move of 3 advancement counters from that card to no
            /// card (null) is then applied.
            /// </summary>
            private Ability BreachReplacementGenerator()
            {
                return CardDefinitionUtilities.Targets_RunnerPicksOneOf(CreateBreachReplacementTrigger().Instruction(), (dtData) => { return dtData.GameState.CurrentServer.GetCardsInRootOrProtecting().Where(ci => ci.AdvancementTokens > 0); })
                            .Effects((dtData) => new MoveCounterEffect(3, CounterType.Advancement, dtData.GetTarget(), null));
            }
        }
    }
}
