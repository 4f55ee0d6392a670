/*
 * The Corporation gains 5 credits, then may install one card from HQ or pass. If something was
 * installed, the Corporation may remove a tag as a cost; that cost is payable only while the
 * Runner has tags. When paid, one advancement counter is placed on the installed card. The install
 * record in the resolution history carries the installed card across these steps.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class GreasingthePalm : CardRules
    {
        public override void OnInstantiate()
        {
            // The Goto jumps to "done" when no install record exists, so the tag cost and the
            // advancement step are skipped if the Corporation passed.
            var ability = AddPlayAbility().Instruction()
                                          .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 5))
                                          .Instruction()
                                          .ResolutionTimeActions(GreasingthePalmRTA)
                                          .Goto(data => data.ResolutionHistory.OfType<InstallRecord>().Count == 0
                                                           ? "done"
                                                           : "")
                                          .Instruction_NestedEffectCost(PlayerSide.Corporation, new Costs.EffectCost
                                          {
                                              CanBePaidFunc = data => data.GameState.Tags > 0,
                                              EffectsFunc = (data, cards) => new List<RulesEffect>
                                              {
                                                  new RemoveTagEffect(1)
                                              }
                                          })
                                          .IfPaid()
                                          .Instruction();

            // The effect is attached to the instruction that follows IfPaid, so it resolves only
            // when the tag was removed.
            ability.Effects(data =>
            {
                // Single expects exactly one install record, and the Goto above has already ruled
                // out zero.
                var record = data.ResolutionHistory.OfType<InstallRecord>().Single();
                return new MoveCounterEffect(1, CounterType.Advancement, null,
                                             record.InstalledCard);
            });

            // A local function referenced by the ability above. It offers an install for every
            // card in HQ, plus a pass so the Corporation can decline.
            AvailableAction[] GreasingthePalmRTA(AbilityInvocationData data)
            {
                return data.GameState.HQ.Hand.Select(ci => new AvailableAction
                           {
                               Type = PlayerActionType.InstallCorp,
                               Card1 = ci
                           })
                           .Append(new AvailableAction
                           {
                               Type = PlayerActionType.PassPriority
                           })
                           .ToArray();
            }
        }
    }
}
