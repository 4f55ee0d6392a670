/*
 * Hosted on ice, the card lowers that ice's strength by its virus counters and, on each encounter
 * with the host, adds a counter and trashes the host if it is weak enough.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Chisel : CardRules
    {
        /// <summary>
        /// Only ice is a legal host, which the RequiresHost flag set below makes mandatory.
        /// </summary>
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            return target.Info.Type == CardType.ICE;
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;
            // Returns zero for every card except the host, so counters never weaken other ice.
            AddStaticAbility(
                card => new ModifyCardStrengthState(pData => pData.CardSource.HostParent == pData.CardToModify ? -pData.CardSource.VirusCounters : 0));

            // Strength is read when the effect list is built: base 3 with 2 counters gives 1, so
            // trash is added.
            AddTriggeredAbility(EventTrigger.OnOtherEncountered).TriggerCondition(data => data.TriggerParameters.SubjectCard == data.SourceCard.HostParent)
                .Instruction().Effects(
                    data => data.TriggerParameters.SubjectCard.GetFinalStrength() <= 1 ? new RulesEffect[] {new PlaceVirusCounterEffect(1), new TrashEffect(data.TriggerParameters.SubjectCard)} : new RulesEffect[]{new PlaceVirusCounterEffect(1) }
                    );
        }
    }
}
