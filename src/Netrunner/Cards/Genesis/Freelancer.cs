/*
 * Play ability that needs the Runner tagged and at least one resource in the rig. The Corporation
 * chooses one or two installed resources, and they are trashed together.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Freelancer : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.IsRunnerTagged());
            // This condition lets the one-target minimum below be met.
            AddPlayCondition(data => data.GameState.Rig.Any(card => card.Info.Type == CardType.Resource));
            AddPlayAbility().Instruction().Targets(data => new TargetDefinition { ChoosingPlayer = PlayerSide.Corporation, Min = 1, Max = 2, ValidTargets = data.GameState.Rig.FindAll(a => a.Info.Type == CardType.Resource) }).Effects(data => new TrashEffect(data.GetTargetList(), true));
        }
    }
}
