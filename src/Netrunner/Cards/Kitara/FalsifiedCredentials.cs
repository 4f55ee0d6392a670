/*
 * The runner names a corporation card type and exposes one unrezzed card in a remote server that
 * can be in the root. It gains 5 credits if an exposed card matches the named type. The name is
 * picked by index from a five-label list, and GainCreditsIfRightType maps that same index through
 * an array kept in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Kitara
{
    public class FalsifiedCredentials : CardRules
    {
        public override void OnInstantiate()
        {
            
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddPlayAbility()
                .Instruction()
                .Choice("FalsifiedCredentialsChoice", data => new SelectSimpleOptionRequest
                {
                    DecidingPlayer = PlayerSide.Runner,
                    Minimum = 1,
                    Maximum = 1,
                    Options = new List<string> { "Agenda", "Asset", "Ice", "Operation", "Upgrade" },
                    EnabledOptions = new List<bool> { true, true, true, true, true }
                })
                .DoesNotAffectNCIGS()
                .Instruction(),
            data => data.GameState.GetInstalledCorpCards().Where(c => (c.Server is RemoteServer) && c.CanBeInRoot && c.CardState == CardState.Unrezzed))
                .Effects(data => new ExposeEffect(data.GetTarget()))
                .Instruction()
                .Effects(GainCreditsIfRightType);

            RulesEffect GainCreditsIfRightType(AbilityInvocationData data)
            {
                // Reads this resolution's expose records instead of the target, so the check uses
                // the types of the cards actually exposed.
                List<CardType> exposedCardTypes = data.ResolutionHistory.OfType<ExposeRecord>().SelectMany(r => r.ExposedCards).Select(r => r.Info.Type).ToList();

                // This array must match the option label order above; index 2 ("Ice") maps to
                // CardType.ICE.
                CardType decision = new[] { CardType.Agenda, CardType.Asset, CardType.ICE, CardType.Operation, CardType.Upgrade }[data.GetTypedDecision<SelectSimpleOptionResponse>("FalsifiedCredentialsChoice").ChosenIndices.Single()];

                if (exposedCardTypes.Contains(decision))
                    return new GainCreditsEffect(PlayerSide.Runner, 5);

                // Returning null gives no effect when no exposed card matches.
                return null;

            }
        }
    }
}
