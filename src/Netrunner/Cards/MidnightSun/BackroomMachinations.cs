/*
 * Makes an operation that costs removing 1 tag on top of its play cost and, when played, moves
 * itself into the Corp's score pile. A static ability always applies, and it makes the card worth
 * 1 agenda point while it lies there.
 */
using Netrunner.Engine;
using System.Collections.Generic;


namespace Netrunner.Cards.MidnightSun;

public class BackroomMachinations : CardRules
{
    public override void OnInstantiate()
    {
        // The modifier gives 1 only when the card being measured is this card and it is in the
        // score pile. In every other case it gives 0.
        AddStaticAbility_AlwaysActive(card => 
            new ModifyAgendaPointState(pData=> (pData.CardSource == pData.CardToModify && pData.CardSource.Zone == CardInstanceZoneType.CorpScorePile) ? 1 : 0));
        AddAdditionalCost(
            "As an additional cost to play this operation, remove 1 tag.",
            SpendingType.Play,
            new Costs
            {
                EffectCosts = new List<Costs.EffectCost>
                {
                    new Costs.EffectCost
                    {
                        // With zero tags the cost cannot be paid, so the card cannot be played.
                        CanBePaidFunc = data => data.GameState.Tags > 0,
                        EffectsFunc = (data, cards) => new List<RulesEffect> { new RemoveTagEffect(1) }
                    }
                }
            }
        );
        AddPlayAbility()
            .Instruction().Effects(data => new RulesEffect[] { new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.CorpScorePile, false) });
    }
}
