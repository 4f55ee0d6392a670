/*
 * Implements an icebreaker whose breakable subtype is picked on install. The Runner chooses
 * Sentry, Code Gate or Barrier, and the result is stored on the card as "chosen_subtype". The
 * 1-credit break ability then checks that value against the encountered ice. At each Runner turn
 * end the card returns to the grip, so every new install makes a fresh choice.
 */
using Netrunner.Protocol;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.SanSan
{
    public class Chameleon : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnInstall)
                .Instruction()
                .Choice(data => new SelectSimpleOptionRequest
                {
                    DecidingPlayer = PlayerSide.Runner,
                    Minimum = 1,
                    Maximum = 1,
                    EnabledOptions = new List<bool> { true, true, true },
                    Options = new List<string> { "Sentry", "Code Gate", "Barrier" }
                })
                .Effects(data =>
                {
                    // This list must keep the same order as the Options strings above, because the
                    // chosen index selects from it. For example, index 1 ("Code Gate") maps to
                    // Subtype.CodeGate.
                    var choices = new List<Subtype> { Subtype.Sentry, Subtype.CodeGate, Subtype.Barrier };
                    return new StoreLocalDataEffect(data.SourceCard, "chosen_subtype",
                        choices[data.GetSimpleOptionChoice()]);
                });

            AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd)
                .Instruction()
                .Effects(data => new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.Grip));

            // Builds a 1-credit ability tagged as icebreaking that breaks one subroutine per use
            // and supports AutoBreak(1). IsEncounteredIceOfChosenSubtype gates it.
            CardDefinitionUtilities
                .Interface(
                    CardDefinitionUtilities.IcebreakingConditions(
                        AddPaidAbility(Costs.FromCredits(1))
                            .Description("Break 1 subroutine on a piece of ice that has the chosen subtype.")
                            .Tag(AbilityTag.Icebreaking)
                        )
                )
                .IcebreakingInstruction(1)
                .AutoBreak(1)
                .AbilityCondition(IsEncounteredIceOfChosenSubtype);
        }

        /// <summary>
        /// Reads the subtype stored by the install trigger and tests it against the encountered
        /// ice's final subtypes.
        /// </summary>
        private static bool IsEncounteredIceOfChosenSubtype(AbilityInvocationData data)
        {
            var chosenSubtype = data.SourceCard.RetrieveLocalData<Subtype>("chosen_subtype");
            return data.GameState.EncounteredIce.GetFinalSubtypes().Contains(chosenSubtype);
        }
    }
}
