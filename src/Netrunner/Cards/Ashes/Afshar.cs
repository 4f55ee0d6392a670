/*
 * Defines an ice whose static ability, built per card instance by SpawnMaxBreaksState, lets the
 * Runner break at most one of its printed subroutines while it is installed on HQ. Its two
 * subroutines make the Runner lose 2 credits and end the run.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using System.Linq;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Afshar : CardRules
    {
        // [Subroutine] The Runner loses 2 [Credits]. End the run.
        // While this ice is approached during a run on HQ, the Runner can break only 1 of its subroutines.        
        public override void OnInstantiate()
        {

            new MaxSubBreaksFromSetState((pData) =>
            {
                // Returning null means this state sets no limit, so subroutines on any other ice
                // are unaffected.
                if (pData.IceWithSubroutine != pData.CardSource)
                {
                    return null;
                }
                if (!(pData.IceWithSubroutine.Server is HQ))
                {
                    return null;
                }
                // The intersection keeps only printed subroutines the ice still has. Subroutines
                // added by other effects stay freely breakable, and printed ones that were removed
                // are left out.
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

            // The factory runs per card instance, so each copy of this ice gets its own state.
            AddStaticAbility(SpawnMaxBreaksState);

            // Subroutines register in order: this one first, then end the run.
            AddSubroutineAbility("The Runner loses 2{credit}.")
                .Instruction().Effects((data) =>
            {
                return new LoseCreditsEffect(PlayerSide.Runner, 2);
            });
            Subroutine_EndTheRun();
        }

        /// <summary>
        /// Builds the limit used by the static ability. It applies only when the subroutine's ice
        /// is this card and its server is HQ.
        /// </summary>
        private StateEffect SpawnMaxBreaksState(CardInstance instance)
        {
            return new MaxSubBreaksFromSetState((pData) =>
            {
                if (pData.IceWithSubroutine != pData.CardSource)
                {
                    return null;
                }
                if (!(pData.IceWithSubroutine.Server is HQ))
                {
                    return null;
                }
                // For example, with both printed subroutines still present, the set has two
                // entries and MaxToBreak 1 allows only one to be broken.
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
        }
    }
}
