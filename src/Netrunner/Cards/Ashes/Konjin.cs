using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Konjin : CardRules
    {
        // When the Runner encounters this ice while at least one other piece of ice is rezzed, the Corp may have that ice become encountered.
        // [Subroutine] The Corp gains 100 [Credits].            
        public override void OnInstantiate()
        {
            // Count > 1 counts this ice too, so at least one other rezzed ice must exist. The Corp
            // may pick any rezzed ice but this one to become encountered.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddTriggeredAbility(EventTrigger.OnEncounter).AbilityCondition(data => data.GameState.GetRezzedIce().Count > 1).Instruction().Optional(), (data) => Enumerable.ToList(data.GameState.GetRezzedIce().FindAll((ci) => !ReferenceEquals(ci, data.SourceCard))))
           .Effects((data) =>
{
return new ForceEncounterEffect(data.GetTarget());
});


            AddSubroutineAbility("The Corp gains 100{credit}.")
                .Instruction().Effects((data) =>
            {
                return new GainCreditsEffect(PlayerSide.Corporation, 100);
            });
        }
    }
}
