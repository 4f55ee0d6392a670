using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class NAPDContract : CardRules
    {
        public override void OnInstantiate()
        {
            //  As an additional cost to steal NAPD Contract, the Runner must pay 4[Credits].
            AddAdditionalCost("As an additional cost to steal NAPD Contract, the Runner must pay 4{credit}.", SpendingType.Steal, Costs.FromCredits(4));
            //  It costs one additional credit to advance NAPD Contract for each bad publicity the corporation has.
            AddStaticAbility_AlwaysActive((card) => new ModifyAdvanceCostState((data) => data.CardSource == data.CardToModify ?data.GameState.GetTotalBadPublicity() : 0));
        }
    }
}
