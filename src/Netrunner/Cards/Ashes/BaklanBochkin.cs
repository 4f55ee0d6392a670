/*
 * Gains a power counter on each encounter while the turn history holds no IceEncounteredRecord
 * yet. Trashing it, only mid-encounter, derezzes the encountered ice when its final strength is at
 * most the power counters.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class BaklanBochkin : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnOtherEncountered).TriggerCondition(data => data.GameState.TurnHistory.None<IceEncounteredRecord>()).Instruction().Effects(data => new PlacePowerCounterEffect(1));
            // The tag is its own instruction with no condition, so it is given even when the
            // strength check fails and nothing is derezzed.
            AddPaidAbility(Costs.TRASH).AbilityCondition(data => data.GameState.EncounteredIce != null)
                .Instruction().InstructionCondition(data => data.GameState.EncounteredIce.GetFinalStrength() <= data.SourceCard.PowerCounters)
                .Effects(data => new DerezEffect(data.GameState.EncounteredIce)).Instruction().Effects(data => new TagsEffect(1));
        }
    }
}
