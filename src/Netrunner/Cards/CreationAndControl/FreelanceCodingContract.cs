/*
 * Defines a Runner event that trashes one to five programs chosen from the grip, then pays 2
 * credits per chosen card.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;
using System;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class FreelanceCodingContract : CardRules
        {
            public override void OnInstantiate()
            {
                var ability = AddPlayAbility().Instruction().Targets((data) => new TargetDefinition()
                {
                    ChoosingPlayer = PlayerSide.Runner,
                    Min = 1,
                    Max = 5,
                    ValidTargets = data.GameState.GetGripForRevealOrTrash().FindAll(ci => ci.IsProgram)
                }).Effects((data) => new TrashEffect(data.GetTargetList()));
                // The payout reads the same target list as the trash step, so 4 chosen programs
                // give 2 * 4 = 8 credits.
                ability.Instruction().Effects((data) => new GainCreditsEffect(PlayerSide.Runner, 2 * data.GetTargetList().Count));
            }
        }
    }
}
