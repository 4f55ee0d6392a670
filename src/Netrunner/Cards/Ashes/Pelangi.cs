/*
 * Installs with two virus counters. Once per turn, during an encounter, the runner spends one to
 * give the encountered ice a chosen subtype, Sentry, Code Gate or Barrier, until the encounter
 * ends.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Pelangi : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnInstall).Instruction().Effects(data => new PlaceVirusCounterEffect(2));
            // Each use spends one of the virus counters placed on install.
            var choiceAbility = AddPaidAbility(new Costs { VirusCounters = 1 }).Description("Choose an ice subtype. The ice you are encountering gains that subtype for the remainder of the encounter. Use this ability only once per turn.");
            // Usable only while an ice is being encountered, and once per turn.
            CardDefinitionUtilities.OncePerTurn(choiceAbility.AbilityCondition(data => data.GameState.EncounteredIce != null).Instruction().Choice(
                    "PelangiChoice",
                    data => new Protocol.SelectSimpleOptionRequest
                    {
                        DecidingPlayer = PlayerSide.Runner,
                        Minimum = 1,
                        Maximum = 1,
                        Options = new System.Collections.Generic.List<string>() { "Sentry", "Code Gate", "Barrier" },
                        EnabledOptions = new System.Collections.Generic.List<bool>() { true, true, true }
                    })
                .Effects(data => {
                    // Minimum and Maximum are both 1, so ChosenIndices always holds exactly one
                    // index.
                    var typeResponse = data.GetTypedDecision<Protocol.SelectSimpleOptionResponse>("PelangiChoice");
                    // This array must stay in the same order as the Options list: index 1 picks
                    // "Code Gate" and maps to Subtype.CodeGate.
                    var subtypeChosen = new Subtype[] { Subtype.Sentry, Subtype.CodeGate, Subtype.Barrier }[typeResponse.ChosenIndices[0]];
                    // The chosen subtype goes only to the card equal to the state's CardSource;
                    // every other card gets an empty list. The encountered ice is passed
                    // alongside, and RulesScope.Encounter drops the subtype when the encounter
                    // ends.
                    return new StateCreationEffect(new ModifyCardSubtypeState(pData => pData.CardSource != pData.CardToModify ? new System.Collections.Generic.List<Subtype>()
                    :  new System.Collections.Generic.List<Subtype>() { subtypeChosen }, data.GameState.EncounteredIce),
                        RulesScope.Encounter);
                }));
        }

    }
}
