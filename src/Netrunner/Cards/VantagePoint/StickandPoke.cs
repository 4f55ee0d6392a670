/*
 * When another card is encountered and TurnHistory holds no IceEncounteredRecord, grants that card
 * a subroutine for the current encounter. The subroutine is inserted before its existing
 * subroutines.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
    public class StickandPoke : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(new[] { EventTrigger.OnOtherEncountered })
                .TriggerCondition(data => data.GameState.TurnHistory.None<IceEncounteredRecord>())
                .Instruction()
                .Effects(data =>
                {
                    // A fresh id comes from GetNextId for each grant. The subroutine does 1 net
                    // damage, then makes the Runner draw 1 card.
                    Ability grantedAbility = new Ability {
                        AbilityType = AbilityType.Subroutine,
                        AbilityId = data.GameState.GetNextId(),
                        GrantedAbilityDuration = RulesScope.Encounter }
                    .Description("Do 1 net damage. The Runner draws 1 card. (Stick and Poke)").Instruction();

                    Ability grantedRules = grantedAbility.Effects(_ => new RulesEffect[] {
                            new DamageEffect(1, DamageType.Net),
                            new DrawCardsEffect(PlayerSide.Runner, 1) });

                    return new GrantSubroutineEffect(data.TriggerParameters.SubjectCard, grantedRules, insertAtStart: true);
                });
        }
    }
}
