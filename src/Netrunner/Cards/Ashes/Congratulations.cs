using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Congratulations : CardRules
    {
        // Whenever the Runner passes this ice, the Corp gains 1[Credits].
        // [Subroutine] The Corp gains 2 [Credits]. The Runner gains 1 [Credits].
  
        public override void OnInstantiate()
        {
            
                // Fires only when this ice is the one passed.
                CardDefinitionUtilities.TriggerCondition_ThisCard(AddTriggeredAbility(EventTrigger.OnIcePassed)).Instruction().Effects((data) =>
{
return 
    new GainCreditsEffect(
        PlayerSide.Corporation,
        1);
});

            // Two instructions, so the Corporation's 2 credits resolve before the Runner's 1.
            AddSubroutineAbility("The Corp gains 2{credit}. The Runner gains 1 credit.")
                .Instruction().Effects((data) =>
{
return new GainCreditsEffect(
        PlayerSide.Corporation,
        2);
}).Instruction().Effects((data) =>
{
return new GainCreditsEffect(
        PlayerSide.Runner,
        1);
});

        }
    }
}
