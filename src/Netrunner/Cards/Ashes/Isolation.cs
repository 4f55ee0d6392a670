/*
 * Defines an event that pays 7 credits, with an extra cost of trashing one installed resource.
 */
using System;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;


namespace Netrunner.Cards.Ashes
{
    public class Isolation : CardRules
    {
        public override void OnInstantiate()
        {
            // Candidates are taken from the rig and filtered to resources. If the rig has none,
            // the extra cost has nothing to trash.
            AddAdditionalCost("As an additional cost to play this event, trash an installed resource.", SpendingType.Play, Costs.EffectCost.Trash(1, ecc => ecc.GameState.Rig.FindAll(c => c.Info.Type == CardType.Resource), "Trash an installed resource").AsCosts());
            // The gain is a flat 7 credits and does not depend on which resource was trashed.
            AddPlayAbility().Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Runner, 7));
        }
    }


}
