using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Divested Trust
    /// * Agenda {PointValues 3}
    /// Untranslated text from reference DB:  
    /// When Runner steals this agenda, you may forfeit it. Gain 5[Credit] and move agenda to HQ.
    /// Template:
    /// AI When the runner steals this agenda, you may forfeit this agenda. Gain XXX1[Credit] and put this card into HQ.
    /// </summary>
    public class DivestedTrust : CardRules
    {
        public override void OnInstantiate()
        {
            // Forfeiting this agenda is the cost of the optional trigger. The 5 credits and the
            // move of the trigger's subject card to HQ happen only if it was paid.
            CardDefinitionUtilities.Instruction_NestedEffectCost(AddTriggeredAbility(EventTrigger.OnOtherStolen)
                .Optional(),
                new Costs.EffectCost()
                {
                    EffectsFunc = (effectCostData, cards) => new System.Collections.Generic.List<RulesEffect>()
                    {
                        MoveCardsEffect.CreateForfeitAgenda(effectCostData.SourceCard)
                    }
                })
            .IfPaid()
            .Instruction()
            .Effects(data => new RulesEffect[]
            {
                new GainCreditsEffect(PlayerSide.Corporation, 5),
                new MoveCardsEffect(data.TriggerParameters.SubjectCard, CardInstanceZoneType.HQ, false)
            });
        }
    }
}
