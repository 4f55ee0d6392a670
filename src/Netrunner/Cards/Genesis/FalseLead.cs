/*
 * The paid ability's only cost is forfeiting this agenda. It can be used only while the Runner has
 * at least 2 clicks left, and it makes the Runner lose 2 clicks.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
    public class FalseLead : CardRules
    {
	    public override void OnInstantiate()
	    {
		    AddPaidAbility(new Costs { EffectCosts = new List<Costs.EffectCost> { new Costs.EffectCost { EffectsFunc = (data,cards) => new List<RulesEffect>{ MoveCardsEffect.CreateForfeitAgenda(data.SourceCard)} } } }).Description("If the Runner has 2 or more Clicks remaining, they lose Click, Click.").AbilityCondition(data=>data.GameState.GetRemainingClicks(PlayerSide.Runner) >= 2).Instruction().Effects(data => new LoseClicksEffect(PlayerSide.Runner, 2));
	    }
	}
}
