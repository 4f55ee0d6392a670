/*
 * Immediate-mode GUI editor that changes the `Deck` given to `Show` in place, so `Show` must run
 * before `OnGUI`. Each `OnGUI` call lays out three columns: name, validation, Save and Close on
 * the left; the deck contents in the middle; and a filterable list of addable cards on the right.
 * Clicks are recorded in locals and the events are raised only after the layout groups are closed.
 * Because edits go straight to the passed deck, closing without saving still leaves them on that
 * object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Selleria.Common
{
    internal class TempDeckEditor
    {
        /// <summary>
        /// Editable name text. It is only checked for validity and emptiness, and `OnGUI` never
        /// copies it onto the deck.
        /// </summary>
        private string mDeckEditorName = "";
        private Deck mEditedDeck;
        private string mDeckEditorFilterText = "";
        private Vector2 mDeckEditorDeckScrollPos;
        private Vector2 mDeckEditorListScrollPos;
        private CardDatabase mCardDatabase;

        public event Action<Deck> DeckSaved;

        public event Action Closed;

        public TempDeckEditor(CardDatabase cardDatabase)
        {
            mCardDatabase = cardDatabase;
        }

        public void Show(Deck deck)
        {
            this.mEditedDeck = deck;
            // A null filename becomes an empty string, which keeps the name field editable.
            this.mDeckEditorName = deck.Filename ?? "";
            this.mDeckEditorFilterText = "";
            this.mDeckEditorDeckScrollPos = Vector2.zero;
            this.mDeckEditorListScrollPos = Vector2.zero;
        }

        public void OnGUI()
        {
            // Click results are deferred until the end of `OnGUI` so handlers run after the whole
            // layout is finished.
            Deck savedDeck = null;
            bool closeSelected = false;

            GUILayout.BeginHorizontal();

            GUILayout.BeginVertical();
            GUILayout.Label("This deckbuilder is a garbage placeholder.\n" +
                            " I built it in 2 hours in 200 lines of code.\n" +
                            " You are much better off building\n" +
                            "a deck in NRDB and importing it.");
            GUILayout.EndVertical();

            GUILayout.BeginVertical();
            if (GUILayout.Button("Close"))
            {
                closeSelected = true;
            }

            GUILayout.Label("Name:");

            // The name can be edited only for a deck that has no filename yet, so an existing
            // filename stays locked.
            GUI.enabled = string.IsNullOrEmpty(this.mEditedDeck.Filename);
            this.mDeckEditorName = GUILayout.TextField(this.mDeckEditorName, GUILayout.MinWidth(200));
            GUI.enabled = true;

            // Every character must be outside the platform's invalid file-name set. An empty name
            // passes this check, but Save also requires length > 0.
            bool nameValid = this.mDeckEditorName.All(c => !Path.GetInvalidFileNameChars().Contains(c));
            // False whenever there is no identity, even if no other cards are present.
            bool sidesMatch = this.mEditedDeck.Identity != null && this.mEditedDeck.NonIdCards.All(c => c.Side == this.mEditedDeck.Identity.Side);

            // Only the first failing rule is reported, in the order name, identity, side, then
            // card count.
            if (!nameValid)
            {
                GUILayout.Label("Name is invalid (use legal file characters)");
            }
            else if (this.mEditedDeck.Identity == null)
            {
                GUILayout.Label("Need an Identity");
            }
            else if (!sidesMatch)
            {
                GUILayout.Label("Don't mix corp/runner cards");
            }
            else if (this.mEditedDeck.NonIdCards.Count < 15)
            {
                GUILayout.Label("Add more cards");
            }

            // Save requires at least 15 non-identity cards plus every check above. For example, 14
            // cards leaves it disabled.
            GUI.enabled = this.mEditedDeck.NonIdCards.Count >= 15 && nameValid && this.mEditedDeck.Identity != null && sidesMatch && this.mDeckEditorName.Length > 0;
            if (GUILayout.Button("Save"))
            {
                savedDeck = this.mEditedDeck;
                closeSelected = true;
            }
            // Resetting `GUI.enabled` keeps the controls drawn later from being disabled.
            GUI.enabled = true;
            GUILayout.EndVertical();

            GUILayout.Space(20);

            GUILayout.BeginVertical();
            this.mDeckEditorDeckScrollPos = GUILayout.BeginScrollView(this.mDeckEditorDeckScrollPos);
            // With no identity, the middle column becomes a picker of supported identities. A
            // click takes effect on the next GUI pass.
            if (this.mEditedDeck.Identity == null)
            {
                GUILayout.Label("Select an Identity:");
                GUILayout.Space(20);
                foreach (var c in this.mCardDatabase.GetSupportedCards().Where(c => c.Type == CardType.Identity))
                {
                    if (GUILayout.Button(c.Title))
                    {
                        this.mEditedDeck.Identity = c;
                    }
                }
            }
            else
            {
                GUILayout.Label("Cards in Deck: (click to remove)");
                GUILayout.Space(20);

                // Support is checked by card ID here and for each stack below, rather than by
                // title as `ImportDeckDialog.GetDeckLines` does.
                bool idSupported = mCardDatabase.IsIdSupported(this.mEditedDeck.Identity.ID);
                GUI.color = idSupported ? Color.white : Color.red;
                if (GUILayout.Button(this.mEditedDeck.Identity.Title + (idSupported ? "" : " [Unsupported]")))
                {
                    // Clicking the identity removes it and brings back the picker, but the
                    // non-identity cards stay in the deck.
                    this.mEditedDeck.Identity = null;
                }
                GUI.color = Color.white;
                GUILayout.Space(20);

                var cardStacks = this.mEditedDeck.NonIdCards
                    .GroupBy(c => c.Title)
                    .OrderBy(g => g.First().Type)
                    .ThenBy(g => g.First().Title);

                foreach (var cardStack in cardStacks)
                {
                    bool cardSupported = this.mCardDatabase.IsIdSupported(cardStack.First().ID);
                    GUI.color = cardSupported ? Color.white : Color.red;
                    if (GUILayout.Button(string.Format("{0} {1}", cardStack.Count(), cardStack.Key) + (cardSupported ? "" : " [Unsupported]")))
                    {
                        // Removes one copy per click, the first card of the group, so a stack of 3
                        // becomes 2.
                        this.mEditedDeck.NonIdCards.Remove(cardStack.First());
                    }
                    GUI.color = Color.white;
                }
            }
            GUILayout.EndScrollView();
            GUILayout.EndVertical();

            GUILayout.Space(20);

            if (this.mEditedDeck.Identity != null)
            {
                GUILayout.BeginVertical();
                GUILayout.Label("Available Cards: (click to add)");
                GUILayout.Space(20);
                GUILayout.BeginHorizontal();
                GUILayout.Label("Filter:");
                this.mDeckEditorFilterText = GUILayout.TextField(this.mDeckEditorFilterText, GUILayout.MinWidth(200));
                GUILayout.EndHorizontal();
                // The filter is lowercased, split on whitespace, and stripped of empty terms. A
                // title must contain every term, so "hard hit" matches only titles containing both
                // words, and an empty filter matches everything.
                var filterTerms = this.mDeckEditorFilterText.ToLower().Split().Where(t => t.Length > 0).ToArray();

                this.mDeckEditorListScrollPos = GUILayout.BeginScrollView(this.mDeckEditorListScrollPos);
                // Only supported cards on the identity's side are listed, excluding identities,
                // with each title shown once.
                foreach (var name in this.mCardDatabase.GetSupportedCards().Where(ci => ci.Side == this.mEditedDeck.Identity.Side && ci.Type != CardType.Identity).Select(ci => ci.Title).Distinct().ToList())
                {
                    if (filterTerms.All(t => name.ToLower().Contains(t)))
                    {
                        if (GUILayout.Button(name))
                        {
                            // Adds one copy per click, looked up by title, with no limit on copies
                            // checked here.
                            this.mEditedDeck.NonIdCards.Add(this.mCardDatabase.GetCardInfoFromName(name));
                        }
                    }
                }
                GUILayout.EndScrollView();
                GUILayout.EndVertical();
            }
            GUILayout.EndHorizontal();

            // When Save was clicked, `DeckSaved` fires before `Closed`.
            if (savedDeck != null)
            {
                DeckSaved?.Invoke(savedDeck);
            }

            if (closeSelected)
            {
                Closed?.Invoke();
            }
        }
    }
}
