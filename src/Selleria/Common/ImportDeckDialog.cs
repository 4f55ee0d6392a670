/*
 * Lets the user import a deck in one of two ways and preview it before handing it to
 * `SaveDeckClicked`. The first way takes a pasted URL that contains a GUID and downloads the deck
 * as JSON. The second takes a typed decklist together with a chosen name and identity. The
 * download is asynchronous: `StartImportUrl` stores the request in `mRequest`, and `Update` polls
 * it every frame until it finishes, then converts the result and clears the field. The decklist
 * path runs synchronously. Both paths end in `DisplayDeck`, which swaps the input widgets for the
 * preview, while `HideDeck` swaps them back.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Selleria.Common
{
    public class ImportDeckDialog : MonoBehaviour
    {
        [SerializeField]
        private Button mCancelButton;

        [SerializeField]
        private Button mImportUrlButton;

        [SerializeField]
        private Button mImportDecklistButton;

        [SerializeField]
        private Button mSaveButton;

        [SerializeField]
        private GameObject mUrlErrorMessage;

        [SerializeField]
        private GameObject mUrlPromptText;

        [SerializeField]
        private TextMeshProUGUI mErrorText;

        [SerializeField]
        private TMP_InputField mUrl;

        [SerializeField]
        private TMP_InputField mDecklistNameField;

        [SerializeField]
        private TMP_InputField mDecklistField;

        [SerializeField]
        private GameObject mDecklistPromptText;

        [SerializeField]
        private MeshRenderer mIdRenderer;

        [SerializeField]
        private TextMeshProUGUI mDeckList;

        [SerializeField]
        private GameObject mDeckListScrollView;

        [SerializeField]
        private TMP_Dropdown mIdentityDropdown;

        /// <summary>
        /// Base address; `StartImportUrl` appends the public decklist API path and the GUID to it.
        /// </summary>
        [SerializeField]
        private string mNetrunnerDbUrl = "https://netrunnerdb.com";

        /// <summary>
        /// Pending download. It is non-null only while a response is awaited, and while set it
        /// hides Save and locks the URL field.
        /// </summary>
        private UnityWebRequest mRequest;

        /// <summary>
        /// Deck handed to `SaveDeckClicked`. It is reset to null whenever a new import starts or
        /// the dialog is cleared.
        /// </summary>
        private Deck mImportedDeck;

        private CardDatabase mCardDatabase;

        private ImageCache mImageCache;

        public event Action<Deck> SaveDeckClicked;

        private void Awake()
        {
            mCancelButton.onClick.AddListener(() =>
            {
                this.gameObject.SetActive(false);
            });
            mImportUrlButton.onClick.AddListener(() =>
            {
                this.StartImportUrl(ExtractGuidOrEmpty(this.mUrl.text));
            });
            mImportDecklistButton.onClick.AddListener(() => this.StartImportDecklist(this.mDecklistField.text));
            // Default name stamped with local time down to seconds. It is set once here, so it
            // reflects when the dialog first woke rather than when the import happens.
            mDecklistNameField.text = "Imported Deck " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            mSaveButton.onClick.AddListener(() =>
            {
                // The dialog deactivates itself before raising the event, so handlers already see
                // it closed.
                this.gameObject.SetActive(false);
                this.SaveDeckClicked?.Invoke(this.mImportedDeck);
            });

            // Reads `mCardDatabase`, so `Init` must have run before this `Awake`.
            LoadAllIdentities();
        }

        public void Init(CardDatabase cardDatabase, ImageCache imageCache)
        {
            this.mCardDatabase = cardDatabase;
            this.mImageCache = imageCache;
        }

        public void Start()
        {
            HideDeck();
            HideError();
        }

        private void Update()
        {
            // Recomputed every frame from the current text, so the URL button enables as soon as a
            // GUID appears in what was typed.
            Guid deckGuid = ExtractGuidOrEmpty(this.mUrl.text);

            // The warning appears only when something is typed but no GUID was found. An empty
            // field shows nothing.
            mUrlErrorMessage.SetActive(this.mUrl.text.Length > 0 && deckGuid == Guid.Empty);

            mImportUrlButton.interactable = deckGuid != Guid.Empty;
            mImportDecklistButton.interactable = this.mDecklistField.text.Length > 0;
            mSaveButton.gameObject.SetActive(this.mRequest == null);
            mCancelButton.gameObject.SetActive(true);

            mUrl.interactable = this.mRequest == null;

            // Completion is polled rather than awaited. The response is handled exactly once,
            // because `mRequest` is cleared at the end of this block.
            if (this.mRequest != null && this.mRequest.isDone)
            {
                if (this.mRequest.result == UnityWebRequest.Result.Success)
                {
                    try
                    {
                        // Expects a JSON object whose `data` member is a non-empty array, and only
                        // the first element is used. A missing or non-array `data` falls to "Deck
                        // not found", while malformed JSON throws into the catch below.
                        if (JObject.Parse(this.mRequest.downloadHandler.text)["data"] is JArray decks && decks.Count > 0)
                        {
                            var nrdbDeckModel = decks.First().ToObject<NrdbDeckModel>();
                            if (nrdbDeckModel.cards.Count > 0)
                            {
                                // A null result here means the model could not be turned into a
                                // deck using the card database.
                                this.mImportedDeck = Deck.FromNrdbDeckModel(nrdbDeckModel, this.mCardDatabase);
                                if (this.mImportedDeck != null)
                                {
                                    DisplayDeck(this.mImportedDeck);
                                }
                                else
                                {
                                    this.mImportedDeck = null;
                                    ShowError("Deck downloaded, but invalid");
                                }
                            }
                            else
                            {
                                ShowError("Deck is empty");
                            }
                        }
                        else
                        {
                            ShowError("Deck not found");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any parsing or conversion failure is shown to the user as the full
                        // exception text.
                        ShowError("Something is busted: " + ex.ToString());
                    }

                }
                else
                {
                    ShowError("Web error: " + this.mRequest.error);
                }

                // Cleared on every outcome, so on the next frame Save reappears and the URL field
                // becomes editable again.
                this.mRequest = null;
            }
        }

        private void LoadAllIdentities()
        {
            this.mIdentityDropdown.options.Clear();
            // Titles are sorted and then de-duplicated, so each identity title appears once.
            // `StartImportDecklist` reads the selected option's text directly.
            foreach (var name in this.mCardDatabase.GetAllIdentityCards().OrderBy(x => x.Title).Select(x => x.Title).Distinct())
            {
                this.mIdentityDropdown.options.Add(new TMP_Dropdown.OptionData(name));
            }
        }

        /// <summary>
        /// Returns the dialog to its input state. Dropping the `mRequest` reference means a pending
        /// response is no longer polled or shown.
        /// </summary>
        public void Clear()
        {
            this.mImportedDeck = null;
            this.HideDeck();
            this.HideError();
            this.mUrl.text = "";
            this.mDecklistField.text = "";
            this.mRequest = null;
        }

        /// <summary>
        /// Splits on '/' and returns the first segment that parses as a GUID. For example,
        /// "…/decklist/&lt;guid&gt;/name" yields that GUID, and a bare GUID with no slashes also
        /// works. A failed `TryParse` leaves `guid` as Empty, so input with no GUID returns
        /// `Guid.Empty`.
        /// </summary>
        private static Guid ExtractGuidOrEmpty(string url)
        {
            var segments = url.Split('/');
            Guid guid = Guid.Empty;
            foreach (var segment in segments)
            {
                if (Guid.TryParse(segment, out guid))
                {
                    break;
                }
            }
            return guid;
        }

        private void StartImportUrl(Guid deckGuid)
        {
            // The GUID is interpolated in its default hyphenated form. `SendWebRequest` starts the
            // download without waiting for it.
            this.mRequest = UnityWebRequest.Get($"{mNetrunnerDbUrl}/api/2.0/public/decklist/{deckGuid}");
            this.mRequest.SendWebRequest();
            // Any earlier result, error and preview are cleared so that only this request's
            // outcome is shown.
            this.mImportedDeck = null;
            this.HideError();
            this.HideDeck();
        }

        private void StartImportDecklist(string decklistText)
        {
            try
            {
                // Builds the text `Deck.Parse` receives: a first line of "$" followed by the name,
                // a second line with the selected identity title, then the pasted list. An empty
                // dropdown or a throwing parse lands in the catch.
                var deck = Deck.Parse("$" + this.mDecklistNameField.text + "\n" + this.mIdentityDropdown.options[this.mIdentityDropdown.value].text + "\n" + decklistText, this.mCardDatabase);
                if (deck != null)
                {
                    // The filename is taken from local time to the second, so two imports within
                    // the same second get the same name.
                    deck.Filename = $"ImportedDeck_{DateTime.Now:yyyyMMdd_HHmmss}";
                    this.mImportedDeck = deck;
                    // The input is cleared only on success, so a rejected list stays in the field
                    // for editing.
                    this.mDecklistField.text = "";
                    DisplayDeck(this.mImportedDeck);
                    HideError();
                }
                else
                {
                    ShowError("Invalid decklist");
                }
            }
            catch (Exception ex)
            {
                ShowError("Exception thrown: " + ex.ToString());
            }
        }

        /// <summary>
        /// Shows or hides all input widgets together. `DisplayDeck` passes false and `HideDeck`
        /// passes true.
        /// </summary>
        private void SetImportObjectsVisibility(bool visible)
        {
            this.mUrlPromptText.SetActive(visible);
            this.mDecklistPromptText.SetActive(visible);
            this.mUrl.gameObject.SetActive(visible);
            this.mDecklistField.gameObject.SetActive(visible);
            this.mImportUrlButton.gameObject.SetActive(visible);
            this.mImportDecklistButton.gameObject.SetActive(visible);
            this.mIdentityDropdown.gameObject.SetActive(visible);
            this.mDecklistNameField.gameObject.SetActive(visible);
        }

        private void DisplayDeck(Deck importedDeck)
        {
            SetImportObjectsVisibility(false);
            this.mIdRenderer.transform.parent.gameObject.SetActive(true);

            // Yields null when there is no identity or no image is returned. Assigning that null
            // also removes any previously shown texture.
            Texture2D texture = importedDeck.Identity != null ? this.mImageCache.GetCardImageOrNull(importedDeck.Identity) : null;
            this.mIdRenderer.material.mainTexture = texture;

            this.mDeckListScrollView.SetActive(true);

            this.mDeckList.text = GetDeckLines(importedDeck, this.mCardDatabase);
        }

        /// <summary>
        /// Renders the identity line first, then one "count title" line per distinct title, grouped
        /// by title and ordered by the first card's `Type`, then by title. For example, three
        /// copies of one card produce "3 Title". Titles missing from the supported list get an
        /// "[Unsupported]" suffix and red rich-text tags.
        /// </summary>
        public static string GetDeckLines(Deck deck, CardDatabase db)
        {
            System.Text.StringBuilder deckLines = new System.Text.StringBuilder();

            if (deck.Identity != null)
            {
                bool idSupported = db.GetSupportedCardTitles().Contains(deck.Identity.Title);
                string idText = deck.Identity.Title + (idSupported ? "" : " [Unsupported]");
                string idColoredText = idSupported ? idText : "<color=\"red\">" + idText + "</color>";
                deckLines.AppendLine(idColoredText);
            }

            foreach (var cardStack in deck.NonIdCards
                .GroupBy(c => c.Title)
                .OrderBy(g => g.First().Type)
                .ThenBy(g => g.First().Title))
            {
                bool cardSupported = db.GetSupportedCardTitles().Contains(cardStack.Key);
                string text = string.Format("{0} {1}", cardStack.Count(), cardStack.Key) + (cardSupported ? "" : " [Unsupported]");
                string coloredText = cardSupported ? text : "<color=\"red\">" + text + "</color>";
                deckLines.AppendLine(coloredText);
            }

            return deckLines.ToString();
        }

        private void HideDeck()
        {
            SetImportObjectsVisibility(true);
            this.mIdRenderer.transform.parent.gameObject.SetActive(false);

            this.mDeckListScrollView.SetActive(false);
        }

        /// <summary>
        /// Shows the message until `HideError` runs; starting a new import or a successful decklist
        /// parse hides it again.
        /// </summary>
        private void ShowError(string error)
        {
            this.mErrorText.gameObject.SetActive(true);
            this.mErrorText.text = error;
        }

        private void HideError()
        {
            this.mErrorText.gameObject.SetActive(false);
        }
    }
}
