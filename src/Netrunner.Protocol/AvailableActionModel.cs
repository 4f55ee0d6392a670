using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Protocol
{
    public class AvailableActionModel
    {
        public PlayerActionType Type;
        public int Card1Id;
        public int Card2Id;
        public int AbilityId;
        public int ServerId;
        public int AbilityActivationSourceId;
        public int TriggerId;
        public AutoTriggerStep AutoTriggerStep;
        public bool IsAssumedTrigger;
        public bool IsMandatoryTrigger;
        public bool ConfirmNoRezBeforeStartOfTurn;
        public int CreditCostModifier;
        public int InstallRezTotalDiscount;
        public int InstallDiscountAmount;
        public int DestinationIndex;
        public bool IgnoreAdditionalCosts;
        public bool IgnoreAllCosts;
        public bool IgnoreCreditCosts;
        public bool IgnoreInstallCosts;
        public bool Suggested;
        public bool RemoveFromGameAfterResolvingEventOrOp;
        public bool FaceUp;

        // Compares everything PlayerInterface acts on when the action is chosen; the trigger flags and Suggested are
        // only hints to the client
        public static bool AreEqual(AvailableActionModel a, AvailableActionModel b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }

            return a.Type == b.Type &&
                   a.Card1Id == b.Card1Id &&
                   a.Card2Id == b.Card2Id &&
                   a.AbilityId == b.AbilityId &&
                   a.ServerId == b.ServerId &&
                   a.AbilityActivationSourceId == b.AbilityActivationSourceId &&
                   a.TriggerId == b.TriggerId &&
                   a.DestinationIndex == b.DestinationIndex &&
                   a.FaceUp == b.FaceUp &&
                   a.CreditCostModifier == b.CreditCostModifier &&
                   a.InstallRezTotalDiscount == b.InstallRezTotalDiscount &&
                   a.InstallDiscountAmount == b.InstallDiscountAmount &&
                   a.IgnoreAdditionalCosts == b.IgnoreAdditionalCosts &&
                   a.IgnoreAllCosts == b.IgnoreAllCosts &&
                   a.IgnoreCreditCosts == b.IgnoreCreditCosts &&
                   a.IgnoreInstallCosts == b.IgnoreInstallCosts &&
                   a.RemoveFromGameAfterResolvingEventOrOp == b.RemoveFromGameAfterResolvingEventOrOp;
        }

        public string GetAvailableActionString(CGameState gameState)
        {
            var card1 = gameState.GetInstanceFromId(Card1Id);
            var action = new AvailableAction
            {
                Type = Type,
                Card1 = card1,
                Card2 = gameState.GetInstanceFromId(Card2Id),
                Server = gameState.GetServerByID(ServerId),
                Ability = card1?.GetFinalPaidAbilities()?.FirstOrDefault(a => a.AbilityId == AbilityId) ??
                          card1?.CardRules?.GetPaidInterruptAbilities()?.FirstOrDefault(a => a.AbilityId == AbilityId),
                FaceUp = FaceUp
            };

            return action.ToString();
        }
    }
}
