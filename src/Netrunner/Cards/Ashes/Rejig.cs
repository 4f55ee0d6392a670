/*
 * Defines an event that returns an installed program or piece of hardware to the grip and then
 * offers a discounted install from the grip.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Rejig : CardRules
    {
        public override void OnInstantiate()
        {
            // Targets come from the rig filtered by IsProgramOrHardware. After the card moves to
            // the grip, RejigRta supplies the choices the Runner gets while the ability resolves.
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddPlayAbility().Instruction(), data => data.GameState.Rig.Where(c => c.IsProgramOrHardware)).Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Grip, false)).Instruction().ResolutionTimeActions(RejigRta);
        }

        private AvailableAction[] RejigRta(AbilityInvocationData data)
        {
            // Each program or hardware in the grip can be installed at a discount equal to the
            // returned card's printed cost, so returning a 3-cost card gives a modifier of -3.
            // PassPriority is always added so the Runner can skip installing.
            return data.GameState.GetGripForPlayOrInstall().Where(c => c.IsProgramOrHardware).Select(ci => new AvailableAction{Type= PlayerActionType.InstallRunner, Card1 = ci, CreditCostModifier = -data.GetTarget().Info.Cost}).Append(new AvailableAction {Type = PlayerActionType.PassPriority}).ToArray();
        }
    }
}
