/*
 * Card hosted on any ice, rezzed or not. When its host is encountered and is not a Barrier, the
 * Runner may pay credits to bypass it. A purge of viruses trashes this card.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class PhysarumEntangler : CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            return target.Info.Type == CardType.ICE;
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;
            // Fires only for encounters with the host. The price is computed from the host's final
            // subroutines, so ice with 3 subroutines costs 3 credits.
            AddTriggeredAbility(EventTrigger.OnOtherEncountered).TriggerCondition(data => data.TriggerParameters.SubjectCard == data.SourceCard.HostParent)
                .AbilityCondition(data => !data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.Barrier))
                .Instruction_NestedCost(PlayerSide.Runner,data => Costs.FromCredits(data.TriggerParameters.SubjectCard.GetFinalSubroutines().Count))
                .IfPaid().Instruction().Effects(data => new BypassEffect());

            AddTriggeredAbility(EventTrigger.OnPurgeVirus).Instruction().Effects(data => new TrashEffect(data.SourceCard));
        }
    }
}
