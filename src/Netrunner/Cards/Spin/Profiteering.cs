using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Spin
{
    public class Profiteering : CardRules
    {
        public override void OnInstantiate()
        {
            //  When you score Profiteering, choose up to 3 bad publicity: Gain 5[Credits] for each bad publicity chosen.
            AddTriggeredAbility(EventTrigger.OnScore).Instruction().Choice("profit", (data) => new NumericDecisionRequest { Minimum = 0, Maximum = 3, DecidingPlayer = PlayerSide.Corporation }).
                Effects((data) => new RulesEffect[] { new BadPublicityEffect((data.DecisionResponses["profit"] as NumericDecisionResponse).Value), new GainCreditsEffect(PlayerSide.Corporation, (data.DecisionResponses["profit"] as NumericDecisionResponse).Value * 5) });
        }
    }
}
