/*
 * Runner paid ability usable once per turn for 1 click and 1 credit. It draws one card and removes
 * one tag as a single effect list.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
  public class VirtualIntelligencePIYouCanCallMeVic : CardRules
  {
    public override void OnInstantiate() {
      Ability basicAction = CardDefinitionUtilities.OncePerTurn(AddPaidAbility(new Costs { Clicks = 1, Credits = 1 }).Description("Once per turn -> Draw 1 card and remove 1 tag.")).Instruction();
      basicAction.Effects(data => new RulesEffect[] { new DrawCardsEffect(PlayerSide.Runner, 1), new RemoveTagEffect(1) });
    }
  }
}
