using Netrunner.Engine;

namespace Netrunner.Cards.HonorAndProfit
{
    public class TrimafContact : CardRules
    {
        public override void OnInstantiate()
        {
            //  Once per turn, 1[Click]:Gain 2[Credits]. <br/>Whenever Trimaf Contact is trashed, do 3 meat damage.
            CardDefinitionUtilities.OncePerTurn(AddPaidAbility(Costs.ONE_CLICK).Description("Gain 2{credit}.")
                                                  .Instruction().Effects((data) => new GainCreditsEffect(PlayerSide.Runner, 2)));
            CardDefinitionUtilities.Instruction_Damage(AddTriggeredAbility(EventTrigger.OnTrashed), 3, DamageType.Meat, true);
        }
    }
}
