/*
 * Must be hosted on ICE. On install it carries a threat-4 ability granting +3 strength for the
 * turn, and it breaks sentry subroutines but only on ICE in the same server as its host.
 */
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Liberation
    {
        //Living Mural(Liberation 056)
        public class LivingMural : CardRules
        {
            /// <summary>
            /// Rejects any host that is not ICE, which RequiresHost makes mandatory.
            /// </summary>
            public override bool CanBeInstalledToHost(CardInstance target)
            {
                return target.IsIce;
            }
            public override void OnInstantiate()
            {
                // Without this flag the card could be installed with no host, and HostParent below
                // would be missing.
                RequiresHost = true;

                // The strength change is scoped to the turn and applies to this card.
                AddTriggeredAbility(EventTrigger.OnInstall)
                    .Threat(4)
                    .Instruction()
                    .Effects(data => StateCreationEffect.CreateStrengthMod(RulesScope.Turn, 3, data.SourceCard));

                // Besides the sentry check, the ability is offered only when the encountered ICE's
                // server matches the host's server; each 1-credit use breaks one subroutine, with
                // AutoBreak set to 1.
                CardDefinitionUtilities.IcebreakingConditions(AddPaidAbility(Costs.FromCredits(1))
                    .Description("Break 1 subroutine on a sentry protecting this server.")
                    .Tag(AbilityTag.Icebreaking),
                    Subtype.Sentry)
                    .AbilityCondition(data => data.SourceCard.HostParent.Server == data.GameState.EncounteredIce.Server)
                    .IcebreakingInstruction(1).AutoBreak(1);

                // Pumps strength for the current encounter only.
                StandardPumpAbility(1, 2, RulesScope.Encounter);
            }
        }
    }
}
