using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Gauss
    /// * Icebreaker {str 1} {PointValues 2}
    /// Untranslated text from reference DB:  
    /// On Install: Gain +3 [Str]. 
    /// ? [Credit]: Break barrier subroutine
    /// ? [Credit]: +2 [Str] for the remainder of the run.
    /// </summary>
    public class Gauss : CardRules
    {
        public override void OnInstantiate()
        {
            // The +3 strength is scoped to the turn, so it ends when the turn does.
            AddTriggeredAbility(EventTrigger.OnInstall)
                .Instruction()
                .Effects(data => 
                    StateCreationEffect.CreateStrengthMod(
                        RulesScope.Turn, 
                        3, 
                        data.SourceCard));

            StandardIcebreakingAbility(1, 1, new[] { Subtype.Barrier });
            StandardPumpAbility(2, 2);
        }
    }
}
