/*
 * Ice rules with one subroutine that makes the Runner lose 1 credit. When the Runner passes this
 * ice, they take 1 tag unless subroutine index 0 was broken by a decoder during that encounter.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class VirtualServiceAgent : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(
                EventTrigger.OnIcePassed
                )
                .TriggerCondition_ThisCard()
                .AbilityCondition(DidNotBreakPrintedSubroutineWithDecoderDuringEncounter)
                .Instruction()
                .Effects(_ =>
                {
                    return new TagsEffect(1);
                });
            AddSubroutineAbility(
                "The Runner loses 1{credit}."
            )
            .Instruction()
            .Effects(_ => {
                return new LoseCreditsEffect(PlayerSide.Runner, 1);
            });
        }

        bool DidNotBreakPrintedSubroutineWithDecoderDuringEncounter(AbilityInvocationData data)
        {
            // Uses the latest encounter with this ice this turn to limit the search. The assertion
            // requires that such an encounter exists when the pass fires.
            var associatedEncounterRecord = data.GameState.TurnHistory
                .Where((IceEncounteredRecord r) => r.Encounter.EncounteredIce == data.TriggerParameters.SubjectCard)
                .LastOrDefault();
            Asserts.NotNull(associatedEncounterRecord);
            // Only breaks of index 0 on this ice after the encounter began count. SingleOrDefault
            // throws if more than one such record exists.
            var subBreakRecord = data.GameState.TurnHistory
                .Where((SubroutineBrokenRecord r) => r.Timestamp > associatedEncounterRecord.Timestamp)
                .Where((SubroutineBrokenRecord r) => r.Ice == data.TriggerParameters.SubjectCard)
                .Where((SubroutineBrokenRecord r) => r.Index == 0)
                .SingleOrDefault();

            if (subBreakRecord == null)
            {
                return true;
            }

            // A break avoids the tag only when the breaking effect's source has the Decoder
            // subtype. Breaking with anything else still gives the tag.
            return !subBreakRecord.Effect.Source.GetFinalSubtypes().Contains(Subtype.Decoder);
        }
    }
}
