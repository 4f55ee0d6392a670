/*
 * Defines a Corp card whose rez has an extra cost: forfeiting one agenda from the Corp score pile.
 * At each Corp turn start, the Corp may optionally trash one installed Runner resource.
 */
using Netrunner.Protocol;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.SanSan
{
    public class CorporateTown : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;

            AddAdditionalCost("As an additional cost to rez Corporate Town, the Corp must forfeit an agenda.",
                SpendingType.Rez,
                new Costs { EffectCosts = new List<Costs.EffectCost>
                    {
                        new Costs.EffectCost
                        {
                            // The cost is payable only if some scored agenda can be forfeited. Min
                            // and Max of 1 ensure exactly one is selected, so EffectsFunc can
                            // safely use cards[0].
                            CanBePaidFunc = data => data.GameState.CorpScorePile.Any(c => c.CanBeForfeited()),
                            Min = 1,
                            Max = 1,
                            SelectionFunc = data => data.GameState.CorpScorePile.Where(c => c.CanBeForfeited()).ToList(),
                            EffectsFunc = (data, cards) => new List<RulesEffect>
                            {
                                MoveCardsEffect.CreateForfeitAgenda(cards[0])
                            }
                        }
                    }});

            // Being Optional, the trigger can be declined. If taken, exactly one resource from the
            // Rig must be chosen as the target.
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
                .Optional()
                .Description("Trash 1 installed resource.")
                .Instruction()
                .Targets(data => new TargetDefinition
                {
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 1,
                    Max = 1,
                    ValidTargets = data.GameState.Rig.Where(c => c.IsResource).ToList()
                })
                .Effects(data => new TrashEffect(data.GetTarget(), false));
        }
    }
}
