/*
 * A paid ability that costs 2 credits and trashes this card searches the stack for one card
 * accepted by GetLegalSmcInstalls. SelfmodifyingCodeRTA then offers an install action for the card
 * found.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.CreationAndControl
{
    public class SelfmodifyingCode : CardRules
    {
	    public override void OnInstantiate()
	    {
		    CardDefinitionUtilities.Instruction_SearchDeckForOneCard(
				    AddPaidAbility(new Costs { Credits = 2, TrashThis=true }).Description("Search your stack for a program and install it (paying the install cost). Shuffle your stack."),
				    GetLegalSmcInstalls)
			    .Instruction()
			    .ResolutionTimeActions(SelfmodifyingCodeRTA);
	    }

        AvailableAction[] SelfmodifyingCodeRTA(AbilityInvocationData data)
        {
	        // SingleOrDefault yields null when nothing was chosen and throws if more than one card
	        // was searched.
	        CardInstance selectedProgram = data.SearchedCards.SingleOrDefault();
	        if (selectedProgram != null)
		        return new[] { new AvailableAction { Type = PlayerActionType.InstallRunner, Card1 = selectedProgram} };
	        // With no selection, the empty array offers no action.
	        return Array.Empty<AvailableAction>();
        }

        bool GetLegalSmcInstalls(AbilityInvocationData data, CardInstance card)
        {
            // Cards that are not programs are rejected before the more costly legality check runs.
            if (card.Info.Type != CardType.Program)
                return false;
	        // A program qualifies only if the legal-action check accepts at least one install of
	        // it that is tied to the executing ability activation.
	        return LegalActions.ProcessProposedAction(PlayerSide.Runner, new AvailableAction { Type = PlayerActionType.InstallRunner, Card1 = card,
			        AbilityActivationSource = data.TimingEngine.GetExecutingAbilityActivation()}, data.GameState).Any();
        }
    }

}
