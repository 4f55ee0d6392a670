/*
 * The play ability places 9 credits on this card and runs any server. A static state lets those
 * hosted credits pay for any expenditure. When the run ends, 1 core damage is dealt.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Stimhack : CardRules
    {
        public override void OnInstantiate()
        {
            // The credit placement is built into the instruction chain before the run helper
            // receives it.
            CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility().Instruction()
                                                                             .Effects(data =>
                                                                                          new
                                                                                              PlaceCreditsOnCardEffect(9,
                                                                                                 data.SourceCard))
                                                            );

            CardDefinitionUtilities.Instruction_Damage(AddTriggeredAbility(EventTrigger.OnRunEnded),
                                                       1,
                                                       DamageType.Core);

            // The predicate returns true for every expenditure, so the hosted credits have no
            // restriction on what they pay for.
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_TypeOnly(
                                 data => true));
        }
    }
}
