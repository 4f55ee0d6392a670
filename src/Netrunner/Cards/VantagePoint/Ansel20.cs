/*
 * Defines an ice card that registers a bioroid break ability and then four subroutines, in this
 * order: trash an installed Runner card from the Rig, remove a Heap card from the game, offer an
 * install from HQ or Archives, and end the run. Each subroutine is built by chaining calls on the
 * ability that AddSubroutineAbility returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
    public class Ansel20 : CardRules
    {

        public override void OnInstantiate()
        {
            PaidAbility_BioroidBreak(2);

            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("Trash 1 installed Runner card.").Instruction(), data => data.GameState.Rig)
                .Effects(data=> new TrashEffect(data.GetTarget()));

            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("Remove 1 card in the heap from the game.").Instruction(), data => data.GameState.Heap)
                .Effects(data => MoveCardsEffect.CreateRemoveFromGame(data.GetTarget()));

            // Builds the choices offered while the install subroutine resolves: one InstallCorp
            // action for each CorpInstallable card in HQ, then each one in the Archives discard,
            // with a PassPriority action appended last. The pass action lets the Corp decline even
            // when no card is installable.
            AvailableAction[] Ansel20RTA(AbilityInvocationData data)
            {
                var installable = new List<CardInstance>(data.GameState.HQ.Hand.Where(ci => ci.CorpInstallable));
                installable.AddRange(data.GameState.Archives.Discard.Where(ci => ci.CorpInstallable));
                return installable.Select(ci => new AvailableAction { Type = PlayerActionType.InstallCorp, Card1 = ci }).Append(
                    new AvailableAction { Type = PlayerActionType.PassPriority}).
                    ToArray();
            }
            AddSubroutineAbility("You may install 1 card from HQ or Archives.").Instruction().ResolutionTimeActions(Ansel20RTA);

            Subroutine_EndTheRun();
        }
    }
}
