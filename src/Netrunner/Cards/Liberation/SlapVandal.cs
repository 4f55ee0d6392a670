/*
 * Must be hosted on ICE and breaks one subroutine on that host for 1 credit, once per encounter.
 */
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Liberation
    {
        //Slap Vandal(Liberation 080)
        public class SlapVandal : CardRules
        {
            /// <summary>
            /// Rejects any host that is not ICE; RequiresHost makes a host mandatory.
            /// </summary>
            public override bool CanBeInstalledToHost(CardInstance target)
            {
                return target.IsIce;
            }
            public override void OnInstantiate()
            {
                RequiresHost = true;

                // No subtype is passed to IcebreakingConditions, and OncePerEncounter caps use at
                // one break per encounter whatever credits remain.
                CardDefinitionUtilities.IcebreakingConditions(
                    AddPaidAbility(Costs.FromCredits(1)).OncePerEncounter()
                    .Description("Break 1 subroutine on host ice. Use this ability only once per encounter.")
                    .Tag(AbilityTag.Icebreaking)
                ).IcebreakingInstruction(1);
            }
        }
    }
}
