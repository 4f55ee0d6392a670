using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class ProjectAres : CardRules
    {
        public override void OnInstantiate()
        {
            //  When you score Project Ares with 5 or more advancement tokens: the Runner trashes 1 installed card for every advancement token on Project Ares beyond the fourth. <br/>If they do, take 1 bad publicity.
            AddTriggeredAbility(EventTrigger.OnScore).AbilityCondition((data) => data.TriggerParameters.OriginalCard.AdvancementTokens > 4).Instruction().Targets((data) => { int value = Math.Max(data.TriggerParameters.OriginalCard.AdvancementTokens - 4, 0); return new TargetDefinition { ChoosingPlayer = PlayerSide.Runner, Min = value, Max = value, ValidTargets = data.GameState.Rig.ToList() }; }).
                Effects((data) => new TrashEffect(data.GetTargetList(), true)).Instruction().InstructionCondition((data) => data.ResolutionHistory.Any<TrashRecord>((tr) => tr.AbilityActivationSource?.Data == data)).Effects((data) => new BadPublicityEffect(1));
        }
    }
}
