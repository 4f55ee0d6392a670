/*
 * Hosted card that may only be placed on unrezzed ICE. Playing it rezzes the host, then registers
 * a one-shot trigger. That trigger trashes the host when an encounter with that same card ends and
 * the game state reports all subroutines broken.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class OversightAI : Netrunner.Engine.CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            return target.CardState == CardState.Unrezzed && target.Info.Type == CardType.ICE;
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;

            AddPlayAbility().Instruction().Effects(data => new RezEffect(data.SourceCard.HostParent)).Instruction().RegisterDelayedTrigger(RulesScope.None, () => CreateDelayedTrigger(EventTrigger.OnOtherEncounterEnded, TriggerPersistence.FireOnce).TriggerCondition(data => object.ReferenceEquals(data.TriggerParameters.SubjectCard, data.SourceCard.HostParent) && data.GameState.AllSubroutinesBroken()).Instruction().Effects(data => new TrashEffect(data.SourceCard.HostParent)));
        }
    }
}
