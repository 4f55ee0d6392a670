using Netrunner.Engine;
using Netrunner.Protocol;
 
namespace Netrunner.Cards.Lunar
{
    public class CrisiumGrid : CardRules
    {
        /// <summary>
        /// Matches only runs whose current target is the server this card is installed in.
        /// </summary>
        public override void OnInstantiate()
        {
            // "The Runner cannot make successful runs on this server."
            AddStaticAbility(card => new RunCannotBeDeclaredSuccessfulState(pData =>
                pData.Run.CurrentTarget == pData.CardSource.Server
            ));
        }
    }
}
