using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class F2P : CardRules
    {
        // While untagged, the Runner can pay 2 [Credits] to break 1 subroutine on this ice.
        // [Subroutine] Add 1 installed Runner card to the grip.
        // [Subroutine] Give the Runner 1 tag.
        public override void OnInstantiate()
        {

            // The Runner may use this ability on the Corp's ice: 2 credits break 1 subroutine. It
            // works only while this ice is the one encountered and the Runner has no tags.
            CardDefinitionUtilities.IcebreakingConditions(CardDefinitionUtilities.IcebreakingInstruction(AddPaidAbility(Costs.FromCredits(2)).ActivationPlayer(PlayerSide.Runner)
            .Description("Break 1 subroutine on this ice."), 1).Tag(AbilityTag.Icebreaking)
            ).AbilityCondition(data => ReferenceEquals(data.SourceCard, data.GameState.EncounteredIce)).AbilityCondition((data) => !data.GameState.IsRunnerTagged());



            // The Corp may choose any card in the rig.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("Add 1 installed Runner card to the grip.")
            .Instruction(), (data) => data.GameState.Rig)
            .Effects((data) =>
            {
                return new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Grip
                );
            });

            AddSubroutineAbility("Give the Runner 1 tag.").Instruction().Effects((data) =>
            {
                return new TagsEffect(1);
            });
        }
    }

}
