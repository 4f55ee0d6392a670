using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    /// <summary>
    /// Malapert Data Vault
    /// * Location {PointValues 1}
    /// Untranslated text from reference DB:  
    /// When The Corporation scores, if this server is the origin of the run, you may search R&D for a card, add it to HQ, then shuffle R&D.
    /// To translate:
    /// After you score, if this server was the target of the run, you may search R&D for an asset, add it to HQ, and shuffle R&D.
    /// </summary>
    public class MalapertDataVault : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_RevealAndAddSearchedCardToHand(
                CardDefinitionUtilities.Instruction_SearchDeckForOneCard(
                    AddTriggeredAbility(EventTrigger.OnOtherScored)
                        .AbilityCondition(data => data.TriggerParameters.OriginalCard.LastServer == data.SourceCard.Server)
                        .Optional(),
                    (data, card) => card.Info.Type != CardType.Agenda));
        }
    }
}
