/*
 * At the start of each Runner turn, the player may choose to gain 1 click. Accepting also
 * schedules a trigger that fires once at the end of that turn and gives the Runner 1 tag.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Genesis
{
    public class JoshuaB : CardRules
    {
        public override void OnInstantiate()
        {
            // The delayed trigger is built only when the effects run, so declining the optional
            // ability schedules no tag. RulesScope.Turn confines the trigger to the current turn.
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin)
                .Instruction()
                .Optional()
                .Effects(
                    data =>
                        new RulesEffect[]
                        {
                            new GainClicksEffect(PlayerSide.Runner, 1),
                            new SpawnDelayedTriggerEffect(
                                RulesScope.Turn,
                                data,
                                () =>
                                    CreateDelayedTrigger(
                                            EventTrigger.OnRunnerTurnEnd,
                                            TriggerPersistence.FireOnce
                                        )
                                        .Instruction()
                                        .Effects(
                                            dtData => new TagsEffect(1)
                                        )
                            ),
                        }
                );
        }
    }
}
