/*
 * Card installed only onto rezzed ice. At the start of each Runner turn it gains a virus counter,
 * and each counter lowers its host's strength by one. The host is trashed once its final strength
 * falls to zero or below.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Parasite : CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            return target.CardState == CardState.Rezzed && target.Info.Type == CardType.ICE;
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;
            // The modifier applies only to the card this one is hosted on. For example, 3 virus
            // counters reduce a strength-4 host to 1.
            AddStaticAbility(card =>
                new ModifyCardStrengthState(pData => pData.CardSource.HostParent == pData.CardToModify
                    ? -pData.CardSource.VirusCounters
                    : 0));
            // Final strength already includes this card's penalty, so growing counters alone can
            // satisfy this condition.
            AddStaticTrigger().TriggerCondition(data => data.SourceCard.HostParent.GetFinalStrength() <= 0)
                .Instruction().Effects(data => new TrashEffect(data.SourceCard.HostParent));

            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).AutoTrigger(AutoTriggerStep.AccumulateCreditsAndCounters)
                .Instruction().Effects(data => new PlaceVirusCounterEffect(1));
        }
    }
}
