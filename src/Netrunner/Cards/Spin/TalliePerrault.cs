/*
 * Trashing this card draws one card per bad publicity the Corp has, so none at zero. When another
 * card whose original subtypes include Black Ops or Gray Ops is trashed, the Runner may give one
 * bad publicity and take one tag.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.Spin
{
    [IncompleteCardImplementation("Triggers off any non-discard trash, so Demo Run can trigger it")]
    public class TalliePerrault : CardRules
    {
        public override void OnInstantiate()
        {
            AddPaidAbility(Costs.TRASH).Description("Draw 1 card for each bad publicity the Corp has.").Instruction().Effects(data => new DrawCardsEffect(PlayerSide.Runner, data.GameState.GetTotalBadPublicity()));
            AddTriggeredAbility(EventTrigger.OnOtherTrashed).TriggerCondition(data => data.TriggerParameters.OriginalCard.GetFinalSubtypes().Contains(Subtype.BlackOps) || data.TriggerParameters.OriginalCard.GetFinalSubtypes().Contains(Subtype.GrayOps)).Instruction().Optional().Effects(data => new RulesEffect[] { new BadPublicityEffect(1), new TagsEffect(1) });
        }
    }
}
