/*
 * Restricts runs through a state effect. CanRun allows a central server at any time, and any other
 * server only after the turn history records a central run.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class JintekiReplicatingPerfection : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new JintekiReplicatingPerfectionState());
        }

        public class JintekiReplicatingPerfectionState : StateEffect
        {
            public override bool CanRun(Server targetServer)
            {
                return GameState.TurnHistory.CentralRun() || targetServer is CentralServer;
            }
        }
    }
}
