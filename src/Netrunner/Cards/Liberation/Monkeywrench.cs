using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class Monkeywrench : CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            return target.IsIce;
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;
            AddStaticAbility(card => new ModifyCardStrengthState(pData =>
                                                                     pData.CardSource.HostParent == pData.CardToModify ? -2 : 0));
            AddStaticAbility(card => new ModifyCardStrengthState(pData => CheckIfCorrectPredicte(pData) ? -1 : 0));
        }

        internal static bool CheckIfCorrectPredicte(ModifyCardStrengthState.PredicateData pData)
        {
            var cardHere = pData.CardToModify;
            var cardHosted = pData.CardSource.HostParent;
            if (cardHere == cardHosted)
                return false;
            if (cardHere.Server == null)
                return false;
            Asserts.True(cardHosted.Server != null);
            if (cardHere.Server == cardHosted.Server)
                return true;
            return false;
        }
    }
}
