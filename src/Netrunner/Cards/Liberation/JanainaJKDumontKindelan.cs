/*
 * This card gains 3 hosted credits at each Corp turn start. A click ability returns it to HQ,
 * gives all its hosted credits to the Corporation, and then offers an install of any HQ card or a
 * pass.
 */
using Netrunner.Engine;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class JanainaJKDumontKindelan : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;

            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
                .Instruction().Effects((data) => new PlaceCreditsOnCardEffect(3, data.SourceCard));

            // Moving this card to HQ is an effect cost, not an instruction effect, so it happens
            // as payment before the credits are taken.
            AddPaidAbility(new Costs { Clicks = 1, EffectCosts = new List<Costs.EffectCost> { new Costs.EffectCost { EffectsFunc = (ecc, cards) => new List<RulesEffect>() { new MoveCardsEffect(ecc.SourceCard, CardInstanceZoneType.HQ, false) } } } })
                .Instruction().Effects((data) =>
                {
                    return new TakeCreditsFromCardEffect(PlayerSide.Corporation, data.SourceCard.Credits, data.SourceCard);
                }).Instruction().ResolutionTimeActions( (data) => data.GameState.HQ.Hand.Select( (ci) => new AvailableAction { Type = PlayerActionType.InstallCorp, Card1 = ci }).Append(new AvailableAction { Type = PlayerActionType.PassPriority}).ToArray(), null);
        }
    }
}
