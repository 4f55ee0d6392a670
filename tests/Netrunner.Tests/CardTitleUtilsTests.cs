/*
 * Table test of title normalisation. The class name drops spaces, punctuation and symbols and
 * folds accents ("Déjà Vu" becomes "DejaVu"). The stripped title keeps punctuation but straightens
 * curly quotes and drops "™".
 */
using Xunit;

namespace Netrunner.Tests
{
    public class CardTitleUtilsTests
    {
        [Theory]
        [InlineData("Déjà Vu", "DejaVu", "Deja Vu")]
        [InlineData("An Offer You Can’t Refuse", "AnOfferYouCantRefuse", "An Offer You Can't Refuse")]
        [InlineData("Blueberry!™ Diesel", "BlueberryDiesel", "Blueberry! Diesel")]
        [InlineData("René “Loup” Arcemont: Party Animal", "ReneLoupArcemontPartyAnimal", "Rene \"Loup\" Arcemont: Party Animal")]
        [InlineData("419: Amoral Scammer", "419AmoralScammer", "419: Amoral Scammer")]
        public void TitlesBecomeRulesClassNamesAndStrippedTitles(string title, string rulesClass, string strippedTitle)
        {
            Assert.Equal(rulesClass, CardTitleUtils.GetRulesClassNameFromTitle(title));
            Assert.Equal(strippedTitle, CardTitleUtils.GetStrippedTitle(title));
        }
    }
}
