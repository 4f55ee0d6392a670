/*
 * A serializable description of one action a player may take, naming its card, ability, server and
 * trigger by id, with -1 as the declared default for "none". AreEqual and Equals compare the
 * fields that define the action, and GetHashCode hashes a subset of them. GetAvailableActionString
 * rebuilds an engine AvailableAction from those ids against a given game state to produce readable
 * text.
 */
using System.ComponentModel;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Protocol
{
    public class AvailableActionModel
    {
        public PlayerActionType Type;
        [DefaultValue(-1)]
        public int Card1Id = -1;
        [DefaultValue(-1)]
        public int Card2Id = -1;
        [DefaultValue(-1)]
        public int AbilityId = -1;
        [DefaultValue(-1)]
        public int ServerId = -1;
        [DefaultValue(-1)]
        public int AbilityActivationSourceId = -1;
        [DefaultValue(-1)]
        public int TriggerId = -1;
        public AutoTriggerStep AutoTriggerStep;
        public bool IsAssumedTrigger;
        public bool IsMandatoryTrigger;
        public bool ConfirmNoRezBeforeStartOfTurn;
        public int CreditCostModifier;
        public int InstallRezTotalDiscount;
        [DefaultValue(-1)]
        public int InstallDiscountAmount = -1;
        [DefaultValue(-1)]
        public int DestinationIndex = -1;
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
            // Two nulls are equal; a null and a model are not.
            if (a == null || b == null)
            {
                return a == b;
            }

            // AutoTriggerStep and ConfirmNoRezBeforeStartOfTurn are also left out, so two models
            // that differ only there, or only in the trigger flags or Suggested, compare equal.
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

        public override bool Equals(object obj)
        {
            // The pattern fails on null or on another type, which gives false before AreEqual is
            // reached.
            return obj is AvailableActionModel other && AreEqual(this, other);
        }

        public override int GetHashCode()
        {
            // Hashes five fields that AreEqual also compares, so models equal under AreEqual
            // always share a hash; models that differ only in other fields merely collide.
            return System.HashCode.Combine(Type, Card1Id, Card2Id, AbilityId, ServerId);
        }

        public string GetAvailableActionString(CGameState gameState)
        {
            var card1 = gameState.GetInstanceFromId(Card1Id);
            // The ability is looked up by AbilityId, first among the card's final paid abilities
            // and then, if none matches or that list is null, among its rules' paid interrupt
            // abilities; if card1 is null, the ?. chain leaves Ability null.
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
