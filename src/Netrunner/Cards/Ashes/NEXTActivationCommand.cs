/*
 * Defines a lockdown-restricted card whose static abilities give ICE +2 strength and forbid
 * breaking subroutines with cards lacking the Icebreaker subtype.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class NEXTActivationCommand : CardRules
    {
        public override void OnInstantiate()
        {
        	// Plays requires that no effects using that name are currently active.
            PlayRestriction_NoActiveLockdown();

            // Non-ICE cards receive a modifier of 0.
            AddStaticAbility(card => new ModifyCardStrengthState((data) => data.CardToModify.Info.Type == CardType.ICE ? 2 : 0));
            AddStaticAbility(card => new ProhibitSubroutineBreakState((data) => ! data.CardWithBreakingAbility.GetFinalSubtypes().Contains(Subtype.Icebreaker)));
        }
    }
}
