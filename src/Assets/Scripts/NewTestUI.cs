/*
 * Draws an on-screen decision panel in Unity's immediate-mode GUI for whatever decision request
 * the client is waiting on, and turns the player's clicks into the matching response.
 * SetCurrentRequest stores the request and the game state used to resolve card and server ids.
 * OnGUI then calls DrawActionButtons every frame, which picks a widget set from the request's
 * runtime type and raises ResponseSelected when a choice is made. Checkbox flags, the numeric
 * counter, credit allocations and the card order and grouping lists live in fields so they survive
 * between frames. Init must supply the card database before a card-name request is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Client;
using Netrunner.Protocol;
using UnityEngine;

public class NewTestUI : MonoBehaviour
{
    /// <summary>
    /// The pending request; while null, OnGUI only reserves its top spacing and draws nothing else.
    /// Nothing in this class clears it after a response, so its buttons stay on screen until
    /// SetCurrentRequest replaces it.
    /// </summary>
    private DecisionRequest mCurrentRequest;
    /// <summary>
    /// Snapshot used only to turn card and server ids from the request into instances for labels
    /// and response ids.
    /// </summary>
    private ClientGameState mLastGameState;
    /// <summary>
    /// Raised once per click with the response built for the current request; with no subscriber
    /// the click does nothing.
    /// </summary>
    public event Action<DecisionResponse> ResponseSelected;
    /// <summary>
    /// Overwritten from the bottom-left toggle on every OnGUI frame. When false, several request
    /// kinds draw nothing and many action types are hidden.
    /// </summary>
    private bool mShowAll;

    public bool IsShowAllOptionsEnabled => mShowAll;

    private bool mShowAutoPassSettings;

    /// <summary>
    /// Tick state for checkbox lists, indexed by option or card position. It is reallocated with
    /// 1000 slots on each new request, so lists are assumed to stay under that size.
    /// </summary>
    private bool[] mSelected;
    /// <summary>
    /// Keyboard focus can only move to a control that has already been drawn, so the request sets
    /// this flag and the focus is applied after the search field is drawn.
    /// </summary>
    private bool mSetFocusNextFrame = false;
    /// <summary>
    /// Scroll position of the panel, kept between frames so the view does not jump back each
    /// repaint.
    /// </summary>
    private Vector2 mActionScroll;
    private Vector2 mEncounterScroll;
    /// <summary>
    /// Current value of the plus/minus counter for numeric requests; null until the counter is
    /// first drawn, then seeded from the request's Minimum.
    /// </summary>
    private int? mNumericSelection;
    /// <summary>
    /// Built lazily from the legal credit sources and kept across frames while the player adjusts
    /// amounts. Set back to null only on Submit.
    /// </summary>
    private List<CreditAllocationEntry> mCreditAllocations;
    /// <summary>
    /// Working copy of the card order; kept across frames and set back to null on Submit.
    /// </summary>
    private List<int> mOrderedIds;
    /// <summary>
    /// One inner list per group, in group order; built on first draw and set back to null on
    /// Submit.
    /// </summary>
    private List<List<int>> mGroupedIds;
    private CardDatabase mCardDatabase;

    /// <summary>
    /// Must run before a SelectCardNameRequest is drawn, because the name search reads the
    /// supported card list from this database.
    /// </summary>
    public void Init(CardDatabase db)
    {
        mCardDatabase = db;
    }

    /// <summary>
    /// Clears checkbox ticks and the numeric counter so the new request starts fresh. Credit
    /// allocations, the order list and the group list are not reset here; each is cleared only by
    /// its own Submit button.
    /// </summary>
    public void SetCurrentRequest(DecisionRequest req, ClientGameState gameState)
    {
        mSelected = new bool[1000];
        mCurrentRequest = req;
        mLastGameState = gameState;

        mNumericSelection = null;
        if (mCurrentRequest is SelectCardNameRequest)
        {
            // Defers focusing the search box until DrawActionButtons has drawn the field under its
            // control name.
            mSetFocusNextFrame = true;
        }
    }

    /// <summary>
    /// The StopType's integer value is used directly as the grid index, so the four labels must
    /// line up with the enum values 0 through 3 in this order.
    /// </summary>
    private StopType AutoPassRow(StopType current)
    {
        int idx = (int)current;
        idx = GUILayout.SelectionGrid(idx, new[] { "Pass", "Stop", "Bluff", "Smart" }, 4);
        return (StopType)idx;
    }

    /// <summary>
    /// Runs on each GUI event. It sizes a fixed panel in the bottom-right corner and fills it
    /// through DrawActionButtons inside a scroll view.
    /// </summary>
    void OnGUI(){
        // Pushes any later automatic-layout content down by 14% of the screen height; it runs
        // before the null check, so the space is reserved even with no request.
        GUILayout.Space(Screen.height * 0.14f);
        if (mCurrentRequest == null)
        {
            return;
        }
        mShowAll = GUI.Toggle(new Rect(0, Screen.height - 20, 200, 20), mShowAll, "Show all options (Dev Feature)");
        float maxHeight = 250;
        float heightOffset = 65;
        float maxWidth = 280;
        // Sizes are authored for a 1920-pixel-wide screen and scaled by width only. At 1280x720
        // the factor is about 0.667, giving a panel about 187 by 167 at x about 1093 and y about
        // 720 - 167 - 43 = 510.
        float modFactor = Screen.width / 1920f;
        float height = maxHeight * modFactor;
        float width = maxWidth * modFactor;
        heightOffset = heightOffset * modFactor;
        float xMax = ((Screen.width - width));
        float yMax = ((Screen.height - height) - heightOffset);
        Rect r = new Rect(xMax, yMax, width, height);

        GUILayout.BeginArea(r);
        mActionScroll = GUILayout.BeginScrollView(mActionScroll);
        // Flexible space ahead of the buttons pushes short content toward the bottom of the scroll
        // view.
        GUILayout.FlexibleSpace();
        DrawActionButtons();
        GUILayout.EndScrollView();

        GUILayout.EndArea();
    }

    /// <summary>
    /// Tests the request type in a fixed order and draws the first matching branch. The final `is
    /// DecisionRequest` branch catches every request the earlier ones did not take. A
    /// JackOutOrContinueDecisionRequest or ChooseNextAccessRequest whose branch condition fails
    /// because mShowAll is off is tested against the later branches instead.
    /// </summary>
    private void DrawActionButtons()
    {
        GUIStyle style = new GUIStyle("button");
        style.wordWrap = true;
        GUIStyle styleToggle = new GUIStyle("toggle");
        styleToggle.wordWrap = true;
        
        if (mCurrentRequest is SelectSimpleOptionRequest simpleReq)
        {
            // A single required choice is drawn as one button per option, but only with mShowAll
            // on; otherwise nothing is drawn for it.
            if (simpleReq.Maximum == 1 && simpleReq.Minimum == 1)
            {
                if (mShowAll)
                {
                    for (int x = 0; x < simpleReq.Options.Count; x++)
                    {
                        // EnabledOptions is read in parallel with Options, so both lists must have
                        // the same length.
                        GUI.enabled = simpleReq.EnabledOptions[x];
                        if (GUILayout.Button(simpleReq.Options[x], style))
                        {
                            ResponseSelected?.Invoke(new SelectSimpleOptionResponse()
                            {
                                ChosenIndices = new List<int>() { x }
                            });
                        }
                    }
                    // Restores the enabled state so controls drawn later in the frame are not
                    // greyed out by the last option's flag.
                    GUI.enabled = true; ;
                }
            }
            else if (simpleReq.Maximum != 1)
            {
                int chosen = 0;
                for (int x = 0; x < simpleReq.Options.Count; x++)
                {
                    GUI.enabled = simpleReq.EnabledOptions[x];
                    string txt = simpleReq.Options[x];
                    mSelected[x] = GUILayout.Toggle(mSelected[x], txt);
                    if (mSelected[x])
                    {
                        chosen++;
                    }
                }

                // Done is enabled only when the tick count is within range. With Minimum 1 and
                // Maximum 2, ticking three options gives chosen = 3, so Done stays disabled.
                GUI.enabled = chosen >= simpleReq.Minimum && (chosen <= simpleReq.Maximum || simpleReq.Maximum == 0);
                if (GUILayout.Button("Done"))
                {
                    SelectSimpleOptionResponse reply = new SelectSimpleOptionResponse()
                    {
                        ChosenIndices = new List<int>()
                    };
                    // Chosen indices are sent in ascending option order, whatever order they were
                    // ticked in.
                    for (int x = 0; x < simpleReq.Options.Count; x++)
                    {
                        if (mSelected[x])
                        {
                            reply.ChosenIndices.Add(x);
                        }
                    }
                    ResponseSelected?.Invoke(reply);
                }
                GUI.enabled = true;
            }
        }
        else if (mCurrentRequest is SelectSubroutinesRequest subsReq)
        {
            // With a single card and exactly one pick required, each button is labelled with the
            // option's own value, and that value is sent through FromRequestAndSubList.
            if (mShowAll
                && subsReq.OptionsPerCard.Count == 1
                && subsReq.Maximum == 1
                && subsReq.Minimum == 1)
            {
                for (int x = 0; x < subsReq.OptionsPerCard.Single().Count; x++)
                {
                    int thisOptionResult = subsReq.OptionsPerCard.Single()[x];
                    if (GUILayout.Button(thisOptionResult.ToString(), style))
                    {
                        ResponseSelected?.Invoke(SelectSubroutinesResponse.FromRequestAndSubList(
                            mCurrentRequest,
                            new List<int>() { subsReq.OptionsPerCard.Single()[x] }));
                    }
                }
            }

            // With several cards, each card gets a title label and one button per option. The
            // button text is the option's position, but the response carries the option value
            // stored at that position.
            if (subsReq.OptionsPerCard.Count > 1)
            {
                // Cards and OptionsPerCard are parallel lists; a card id at index i owns the
                // options at index i.
                Asserts.True(subsReq.Cards.Count == subsReq.OptionsPerCard.Count);
                for (int cardIndex = 0; cardIndex < subsReq.Cards.Count; cardIndex++)
                {
                    ClientCardInstance thisCard = mLastGameState.GetCardInstanceById(subsReq.Cards[cardIndex]);
                    GUILayout.Label(thisCard.Info.Title);
                    for (int optIndex = 0; optIndex < subsReq.OptionsPerCard[cardIndex].Count; optIndex++)
                    {
                        if (GUILayout.Button(optIndex.ToString()))
                        {
                            ResponseSelected?.Invoke(new SelectSubroutinesResponse()
                            {
                                ChosenCards = new List<int>() { thisCard.InstanceId },
                                ChosenIndices = new List<int> { subsReq.OptionsPerCard[cardIndex][optIndex] }
                            });
                        }
                    }
                }
                return;
            }

        }
        else if (mCurrentRequest is AvailableActionsRequest availReq)
        {
            // Works on a copy so moving Purge to the front leaves the request's own list
            // untouched.
            var actions = new List<AvailableActionModel>(availReq.Actions);
            var toPutFirst = actions.FirstOrDefault(a => a.Type == PlayerActionType.Purge);
            if (toPutFirst != null && actions.Count > 1)
            {
                actions.Remove(toPutFirst);
                actions.Insert(0, toPutFirst);
            }
            // With mShowAll off, only action types outside this list are drawn. A SelectTrigger is
            // kept only when its card has exactly one SelectTrigger entry in the request. The
            // count is taken over the original list, so the reordering above does not affect it.
            foreach (var action in actions)
            {
                //Hide actions that it seems like would be logged elsewhere, most times.
                if (!mShowAll
                    && (action.Type == PlayerActionType.InstallCorp
                    || action.Type == PlayerActionType.InstallRunner
                    || action.Type == PlayerActionType.PlayEventOrOp
                    || action.Type == PlayerActionType.Rez
                    || action.Type == PlayerActionType.Score
                    || action.Type == PlayerActionType.TagTrash
                    || action.Type == PlayerActionType.Advance
                    || action.Type == PlayerActionType.Run
                    || action.Type == PlayerActionType.BasicAccessTrash
                    || action.Type == PlayerActionType.StealAccessedCard
                    || action.Type == PlayerActionType.ReturnAccessedCard
                    || action.Type == PlayerActionType.AutoPump
                    || action.Type == PlayerActionType.AutoBreak
                    || action.Type == PlayerActionType.AutoPumpAndBreak
                    || action.Type == PlayerActionType.ClickForCredit
                    || action.Type == PlayerActionType.ClickToDraw
                    || action.Type == PlayerActionType.Purge
                    || action.Type == PlayerActionType.ShakeTag
                    || action.Type == PlayerActionType.PassPriority
                    || action.Type == PlayerActionType.PassPrevention
                    || action.Type == PlayerActionType.Wish
                    || (action.Type == PlayerActionType.SelectTrigger && availReq.Actions.Count(aa => (aa.Type == PlayerActionType.SelectTrigger && aa.Card1Id == action.Card1Id)) != 1)
                    || action.Type == PlayerActionType.Activate))
                {
                    continue;
                }

                // The count is taken before filtering. A lone offered action is tinted green, and
                // the colour is reset after its button.
                if (availReq.Actions.Count == 1)
                {
                    GUI.color = Color.green;
                }
                if (GUILayout.Button(GetActionText(action, mLastGameState), style))
                {
                    ResponseSelected?.Invoke(new AvailableActionsResponse()
                    {
                        ChosenAction = action
                    });
                    // Stops drawing for this frame once a response has been raised.
                    return;
                }
                GUI.color = Color.white;
            }

        }
        else if (mShowAll && mCurrentRequest is JackOutOrContinueDecisionRequest jackReq)
        {
            if (GUILayout.Button("Continue"))
            {
                ResponseSelected?.Invoke(new JackOutOrContinueDecisionResponse()
                {
                    Choice = JackOutDecision.Continue
                });
            }
            if (GUILayout.Button("Jack Out"))
            {
                ResponseSelected?.Invoke(new JackOutOrContinueDecisionResponse()
                {
                    Choice = JackOutDecision.JackOut
                });
                return;
            }
        }
        else if (mCurrentRequest is ChooseNextAccessRequest accessRequest && mShowAll)
        {
            // KnownCard is never offered as a button here; each other allowed type appears under
            // its enum name.
            foreach (var constraint in accessRequest.AvailableTypes)
            {
                if (constraint == NextAccessChoiceType.KnownCard)
                {
                    continue;
                }

                if (GUILayout.Button(constraint.ToString(), style))
                {
                    ResponseSelected?.Invoke(new ChooseNextAccessResponse()
                    {
                        ChoiceType = constraint
                    });
                }
            }
        }
        else if (mCurrentRequest is DecisionRequest req)
        {
            if (req is SelectCardNameRequest scr)
            {
                GUI.SetNextControlName("SearchTextField");
                // mText persists across frames and requests, so the previous search is still in
                // the box when a new card-name request arrives.
                mText = GUILayout.TextField(mText);
                // Lower-cases the query and splits it on whitespace, dropping empty pieces. A
                // blank box yields no tokens, so no names are listed.
                var tokensToCheck = mText.ToLower().Split().Where(t => t.Length >= 1).ToArray();

                if (tokensToCheck.Any())
                {
                    // A restriction of CardType.None allows every type. Titles are de-duplicated
                    // so cards sharing a title give a single button.
                    foreach (var name in mCardDatabase.GetSupportedCards().Where(ci => scr.CardTypeRestriction == CardType.None || scr.CardTypeRestriction == ci.Type).Select(ci => ci.Title).Distinct().ToList())
                    {
                        // Every token must appear somewhere in the lower-cased title, in any
                        // order; the query "wall ic" matches the title "Ice Wall".
                        if (!tokensToCheck.All(t => name.ToLower().Contains(t)))
                        {
                            continue;
                        }

                        if (GUILayout.Button(name, style))
                        {
                            ResponseSelected?.Invoke(new SelectCardNameResponse()
                            {
                                Name = name
                            });
                        }
                    }
                }
                
                if (mSetFocusNextFrame)
                {
                    GUI.FocusControl("SearchTextField");
                    mSetFocusNextFrame = false;
                }
                return;
            }

            // Offers a fixed set of nine card types, one button each, sending the matching
            // CardType.
            if (mCurrentRequest is ChooseCardTypeRequest)
            {
                if (GUILayout.Button("Agenda", style))
                {
                    ResponseSelected?.Invoke(new ChooseCardTypeResponse()
                    {
                        Choice = CardType.Agenda
                    });
                }
                if (GUILayout.Button("Asset", style))
                {
                    ResponseSelected?.Invoke(new ChooseCardTypeResponse()
                    {
                        Choice = CardType.Asset
                    });
                }
                if (GUILayout.Button("Upgrade", style))
                {
                    ResponseSelected?.Invoke(new ChooseCardTypeResponse()
                    {
                        Choice = CardType.Upgrade
                    });
                }
                if (GUILayout.Button("Ice", style))
                {
                    ResponseSelected?.Invoke(new ChooseCardTypeResponse()
                    {
                        Choice = CardType.ICE
                    });
                }
                if (GUILayout.Button("Operation", style))
                {
                    ResponseSelected?.Invoke(new ChooseCardTypeResponse()
                    {
                        Choice = CardType.Operation
                    });
                }
                if (GUILayout.Button("Hardware", style))
                {
                    ResponseSelected?.Invoke(new ChooseCardTypeResponse()
                    {
                        Choice = CardType.Hardware
                    });
                }
                if (GUILayout.Button("Program", style))
                {
                    ResponseSelected?.Invoke(new ChooseCardTypeResponse()
                    {
                        Choice = CardType.Program
                    });
                }
                if (GUILayout.Button("Resource", style))
                {
                    ResponseSelected?.Invoke(new ChooseCardTypeResponse()
                    {
                        Choice = CardType.Resource
                    });
                }
                if (GUILayout.Button("Event", style))
                {
                    ResponseSelected?.Invoke(new ChooseCardTypeResponse()
                    {
                        Choice = CardType.Event
                    });
                }
                return;
            }
            else if (mCurrentRequest is ChooseCardsRequest chooseReq)
            {
                // Resolves each offered id to its card instance; list positions in this list are
                // what mSelected and the constraint weights are indexed by.
                List<ClientCardInstance> cardsToChooseFrom = chooseReq.OptionIds.Select(id => mLastGameState.GetCardInstanceById(id)).ToList();
                // When duplicates are allowed, each card is repeated MaxToChoose times so it can
                // be ticked more than once. Two options with MaxToChoose 3 give six rows, and
                // every ticked copy adds its id to the response.
                if (chooseReq.AllowDuplicates)
                {
                    cardsToChooseFrom.Clear();
                    foreach (var cid in chooseReq.OptionIds.Select(id => mLastGameState.GetCardInstanceById(id)))
                    {
                        for (int copy = 0; copy < chooseReq.MaxToChoose; copy++)
                        {
                            cardsToChooseFrom.Add(cid);
                        }
                    }
                }
                if (mShowAll)
                {
                    // A null Constraints list makes the lifted comparison false, so this path is
                    // skipped and the plain min/max paths below are used.
                    if ((chooseReq.Constraints?.Count) > 0)
                    {
                        int[] sums = new int[chooseReq.Constraints.Count];

                        for (int cardIndex = 0; cardIndex < cardsToChooseFrom.Count; cardIndex++)
                        {
                            ClientCardInstance ci = cardsToChooseFrom[cardIndex];
                            // Each row shows the card's weight under every constraint, read by the
                            // card's position in the list.
                            string cLabel = string.Join(",", chooseReq.Constraints.Select(c => c.Weights[cardIndex].ToString()));
                            mSelected[cardIndex] = GUILayout.Toggle(mSelected[cardIndex], ci.ToString() + " (" + cLabel + ")", styleToggle);
                            if (mSelected[cardIndex])
                            {
                                for (int x = 0; x < chooseReq.Constraints.Count; x++)
                                {
                                    // Adds the ticked card's weights into one running sum per
                                    // constraint.
                                    sums[x] += chooseReq.Constraints[x].Weights[cardIndex];
                                }
                            }
                        }

                        GUILayout.Label(string.Join(",", chooseReq.Constraints.Select(c => string.Format("{0}: {1} - {2}", c.Category, c.MinimumSum, c.MaximumSum))));

                        bool valid = true;
                        for (int x = 0; x < chooseReq.Constraints.Count; x++)
                        {
                            // Done needs every sum inside its own [MinimumSum, MaximumSum]. With
                            // bounds 2 to 4 and ticked weights 1 and 3, the sum is 4 and the
                            // choice is valid.
                            valid &= !(sums[x] < chooseReq.Constraints[x].MinimumSum);
                            valid &= !(sums[x] > chooseReq.Constraints[x].MaximumSum);
                        }
                        GUI.enabled = valid;
                        if (GUILayout.Button("Done"))
                        {
                            ChooseCardsResponse reply = new ChooseCardsResponse()
                            {
                                ChosenCards = new List<int>()
                            };

                            for (int cardIndex = 0; cardIndex < cardsToChooseFrom.Count; cardIndex++)
                            {
                                if (mSelected[cardIndex])
                                {
                                    reply.ChosenCards.Add(cardsToChooseFrom[cardIndex].InstanceId);
                                }
                            }
                            ResponseSelected?.Invoke(reply);
                        }
                        GUI.enabled = true;
                        return;
                    }
                }
                // Outside the constraint path, the card picker is drawn only with mShowAll on or
                // when duplicates are allowed.
                if (mShowAll || chooseReq.AllowDuplicates)
                {
                    int min = chooseReq.MinToChoose;
                    // A MaxToChoose of 0 is read as "up to every offered card".
                    int max = chooseReq.MaxToChoose == 0 ? chooseReq.OptionIds.Count : chooseReq.MaxToChoose;
                    if (min == 1 && max == 1)
                    {
                        foreach (var cid in cardsToChooseFrom)
                        {
                            if (GUILayout.Button(cid.ToString(), style))
                            {
                                ResponseSelected?.Invoke(new ChooseCardsResponse()
                                {
                                    ChosenCards = new List<int>() { cid.InstanceId }
                                });
                            }
                        }
                    }
                    else if (min == 0 && max == 1)
                    {
                        foreach (var cid in cardsToChooseFrom)
                        {
                            if (GUILayout.Button(cid.ToString(), style))
                            {
                                ResponseSelected?.Invoke(new ChooseCardsResponse()
                                {
                                    ChosenCards = new List<int>() { cid.InstanceId }
                                });
                            }
                        }
                        if (GUILayout.Button("Done"))
                        {
                            ResponseSelected?.Invoke(new ChooseCardsResponse()
                            {
                                ChosenCards = new List<int>()
                            });
                            return;
                        }
                    }
                    else if (chooseReq.MaxToChoose > 1)
                    {
                        int chosen = 0;
                        for (int cardIndex = 0; cardIndex < cardsToChooseFrom.Count; cardIndex++)
                        {
                            ClientCardInstance ci = cardsToChooseFrom[cardIndex];
                            mSelected[cardIndex] = GUILayout.Toggle(mSelected[cardIndex], ci.ToString(), styleToggle);
                            if (mSelected[cardIndex])
                            {
                                chosen++;
                            }
                        }

                        // Done is enabled only when the tick count is between min and max
                        // inclusive.
                        GUI.enabled = chosen >= min && (chosen <= max);
                        if (GUILayout.Button("Done"))
                        {
                            ChooseCardsResponse reply = new ChooseCardsResponse()
                            {
                                ChosenCards = new List<int>()
                            };

                            for (int cardIndex = 0; cardIndex < cardsToChooseFrom.Count; cardIndex++)
                            {
                                if (mSelected[cardIndex])
                                {
                                    reply.ChosenCards.Add(cardsToChooseFrom[cardIndex].InstanceId);
                                }
                            }
                            ResponseSelected?.Invoke(reply);
                        }
                        GUI.enabled = true;
                        return;
                    }
                }
            }
            else if (mCurrentRequest is SelectServerRequest serverReq && mShowAll)
            {
                for (int x = 0; x < serverReq.OptionIds.Count; x++)
                {
                    ClientCorpServer csi = mLastGameState.GetServerById(serverReq.OptionIds[x]);
                    // EnabledOptions runs in parallel with OptionIds. The response carries the
                    // resolved server's ServerId.
                    GUI.enabled = serverReq.EnabledOptions[x];
                    if (GUILayout.Button(csi.ToString(), style))
                    {
                        ResponseSelected?.Invoke(new SelectServerResponse()
                        {
                            Choice = csi.ServerId
                        });
                        return;
                    }
                }
            }
            else if (mCurrentRequest is NumericDecisionRequest numReq && (mShowAll || mLastGameState.WaitReason != WaitReason.Trace))
            {
                if (numReq.PreferCounterUi)
                {
                    if (!mNumericSelection.HasValue)
                    {
                        // The counter starts at Minimum the first time it is drawn for a request.
                        mNumericSelection = numReq.Minimum;
                    }
                    // Clamps into range each frame in case the stored value falls outside the
                    // current bounds.
                    int value = Mathf.Clamp(mNumericSelection.Value, numReq.Minimum, numReq.Maximum);
                    if (numReq.Exclusions != null && numReq.Exclusions.Contains(value))
                    {
                        // If the value is excluded, jump to the first allowed value in range; when
                        // every value is excluded, FirstOrDefault yields 0.
                        value = Enumerable.Range(numReq.Minimum, numReq.Maximum - numReq.Minimum + 1).FirstOrDefault(x => numReq.Exclusions == null || !numReq.Exclusions.Contains(x));
                    }
                    GUILayout.BeginHorizontal();
                    GUI.enabled = value > numReq.Minimum;
                    if (GUILayout.Button("-"))
                    {
                        value--;
                        // Skips over excluded values going down but never passes Minimum. With
                        // range 0 to 5 and 2 excluded, pressing minus at 3 lands on 1.
                        while (numReq.Exclusions != null && numReq.Exclusions.Contains(value) && value > numReq.Minimum)
                        {
                            value--;
                        }
                    }
                    GUI.enabled = true;
                    GUIStyle style1 = new GUIStyle(GUI.skin.label);
                    style1.alignment = TextAnchor.MiddleCenter;
                    GUILayout.Label(value.ToString(), style1, GUILayout.Width(40));
                    GUI.enabled = value < numReq.Maximum;
                    if (GUILayout.Button("+"))
                    {
                        value++;
                        // Same skip going up, stopping at Maximum even if that value is excluded.
                        while (numReq.Exclusions != null && numReq.Exclusions.Contains(value) && value < numReq.Maximum)
                        {
                            value++;
                        }
                    }
                    GUI.enabled = true;
                    GUILayout.EndHorizontal();
                    if (GUILayout.Button("Confirm"))
                    {
                        ResponseSelected?.Invoke(new NumericDecisionResponse()
                        {
                            Value = value
                        });
                    }
                    // Saves the possibly changed value so the next frame draws and submits it.
                    mNumericSelection = value;
                    return;
                }
                else
                {
                    // Without the counter style, one button is drawn for each allowed value from
                    // Minimum to Maximum inclusive.
                    for (int x = numReq.Minimum; x <= numReq.Maximum; x++)
                    {
                        if (numReq.Exclusions != null && numReq.Exclusions.Contains(x))
                        {
                            continue;
                        }
                        if (GUILayout.Button(x.ToString()))
                        {
                            ResponseSelected?.Invoke(new NumericDecisionResponse()
                            {
                                Value = x
                            });
                        }
                    }
                    return;
                }
            }
            else if (mCurrentRequest is SelectCreditSourcesRequest coinReq)
            {
                if (mCreditAllocations == null)
                {
                    // Each legal source starts with nothing allocated; the entry's Source.Amount
                    // is that source's cap.
                    mCreditAllocations = coinReq.LegalSources.Select(x => new CreditAllocationEntry()
                    {
                        Source = x,
                        Amount = 0
                    }).ToList();
                }

                foreach (var ce in mCreditAllocations)
                {
                    // Card sources are labelled by their resolved card, and other sources by their
                    // type name.
                    string label = ce.Source.Type == CreditSourceType.Card ? "" + mLastGameState.GetCardInstanceById(ce.Source.CardId) : "" + ce.Source.Type;
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(label);
                    GUI.enabled = ce.Amount > 0;
                    if (GUILayout.Button("-"))
                    {
                        ce.Amount--;
                    }
                    GUI.enabled = true;
                    GUILayout.Label("" + ce.Amount);
                    // Plus is enabled only while the allocation is below what the source can
                    // provide, so Amount stays between 0 and Source.Amount.
                    GUI.enabled = ce.Amount < ce.Source.Amount;
                    if (GUILayout.Button("+"))
                    {
                        ce.Amount++;
                    }
                    GUI.enabled = true;
                    GUILayout.Label(" / " + ce.Amount);
                    GUILayout.EndHorizontal();
                }

                // Submit needs the total to equal the price exactly. Paying 3 from a pool of 2 and
                // a card holding 4 could be 2 + 1 or 0 + 3, for example.
                GUI.enabled = mCreditAllocations.Sum(x => x.Amount) == coinReq.AmountToPay;
                if (GUILayout.Button("Submit"))
                {
                    // Sends one entry per legal source, zero allocations included, each carrying
                    // the chosen amount rather than the source's cap.
                    List<CreditSource> allocatedSources = new List<CreditSource>();
                    foreach (var allocation in mCreditAllocations)
                    {
                        allocatedSources.Add(new CreditSource()
                        {
                            Amount = allocation.Amount,
                            CardId = allocation.Source.CardId,
                            Type = allocation.Source.Type
                        });
                    }
                    ResponseSelected?.Invoke(new SelectCreditSourcesResponse()
                    {
                        ChosenSources = allocatedSources
                    });
                    // Cleared so the next credit request builds fresh entries from its own
                    // sources.
                    mCreditAllocations = null;
                }
                GUI.enabled = true;
                return;
            }
            else if (mCurrentRequest is OrderCardsRequest ocReq)
            {
                if (mOrderedIds == null)
                {
                    // Copies the request's ids once; later frames edit this copy.
                    mOrderedIds = new List<int>(ocReq.CardIds);
                }

                for (int x = 0; x < mOrderedIds.Count; x++)
                {
                    GUILayout.BeginHorizontal();
                    if (GUILayout.Button("UP"))
                    {
                        // UP swaps a card with its neighbour above; on the first row it does
                        // nothing.
                        if (x > 0)
                        {
                            var left = mOrderedIds[x - 1];
                            var right = mOrderedIds[x];
                            mOrderedIds[x] = left;
                            mOrderedIds[x - 1] = right;
                        }
                    }
                    if (GUILayout.Button("DN"))
                    {
                        // DN swaps a card with its neighbour below; on the last row it does
                        // nothing.
                        if (x < mOrderedIds.Count - 1)
                        {
                            var left = mOrderedIds[x + 1];
                            var right = mOrderedIds[x];
                            mOrderedIds[x] = left;
                            mOrderedIds[x + 1] = right;
                        }
                    }
                    GUILayout.Label(mLastGameState.GetCardInstanceById(mOrderedIds[x]).ToString());
                    GUILayout.EndHorizontal();
                }

                if (GUILayout.Button("Submit"))
                {
                    // Sends a copy of the order and then clears the working list so the next order
                    // request starts from its own ids.
                    ResponseSelected?.Invoke(new OrderCardsResponse()
                    {
                        OrderedCardIds = mOrderedIds.ToList()
                    });
                    mOrderedIds = null;
                }
            }
            else if (mCurrentRequest is GroupCardsRequest groupReq)
            {
                if (mGroupedIds == null)
                {
                    // Creates one empty group per entry in MaxCardsPerGroup and places every card
                    // in the first group, so at least one entry is needed.
                    mGroupedIds = new List<List<int>>();
                    foreach (var x in groupReq.MaxCardsPerGroup)
                    {
                        mGroupedIds.Add(new List<int>());
                    }
                    mGroupedIds.First().AddRange(groupReq.CardIds);
                }
                // Moves between groups are only recorded during the draw loop and applied after
                // it, since removing a card mid-loop would shift the rows still being drawn. Only
                // the last such click in a frame is kept.
                int moveLeftGroup = -1;
                int moveIndex = -1;
                int moveRightGroup = -1;
                for (int x = 0; x < mGroupedIds.Count; x++)
                {
                    List<int> thisGroup = mGroupedIds[x];
                    for (int y = 0; y < thisGroup.Count; y++)
                    {
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Button("-"))
                        {
                            if (x > 0)
                            {
                                moveLeftGroup = x;
                                moveIndex = y;
                            }
                        }
                        if (GUILayout.Button("+"))
                        {
                            if (x < mGroupedIds.Count - 1)
                            {
                                moveRightGroup = x;
                                moveIndex = y;
                            }
                        }
                        if (GUILayout.Button("^"))
                        {
                            // Moves within a group are plain neighbour swaps that keep the group's
                            // size, so they can run while the loop is drawing.
                            if (y > 0)
                            {
                                var left = thisGroup[y - 1];
                                var right = thisGroup[y];
                                thisGroup[y] = left;
                                thisGroup[y - 1] = right;
                            }
                        }
                        if (GUILayout.Button("V"))
                        {
                            if (y < thisGroup.Count - 1)
                            {
                                var left = thisGroup[y + 1];
                                var right = thisGroup[y];
                                thisGroup[y] = left;
                                thisGroup[y + 1] = right;
                            }
                        }
                        GUILayout.Label(mLastGameState.GetCardInstanceById(thisGroup[y]).ToString());
                        GUILayout.EndHorizontal();
                    }
                    if (x != mGroupedIds.Count - 1)
                    {
                        GUILayout.Label("------------------------------");
                    }
                }
                // A card moved right is appended to the end of the next group.
                if (moveRightGroup != -1)
                {
                    int toMove = mGroupedIds[moveRightGroup][moveIndex];
                    mGroupedIds[moveRightGroup].RemoveAt(moveIndex);
                    mGroupedIds[moveRightGroup + 1].Add(toMove);
                }
                // A card moved left is appended to the end of the previous group.
                if (moveLeftGroup != -1)
                {
                    int toMove = mGroupedIds[moveLeftGroup][moveIndex];
                    mGroupedIds[moveLeftGroup].RemoveAt(moveIndex);
                    mGroupedIds[moveLeftGroup - 1].Add(toMove);
                }
                if (GUILayout.Button("Submit"))
                {
                    // Groups are sent in group order, with each group's cards in their on-screen
                    // order.
                    ResponseSelected?.Invoke(new GroupCardsResponse()
                    {
                        OrderedGroups = mGroupedIds.ToList()
                    });
                    mGroupedIds = null;
                }
            }
        }
    }

    /// <summary>
    /// Builds the button text for an action. Both card ids and the server id are resolved up front,
    /// and the cases that use a card or server insert it via its ToString.
    /// </summary>
    private string GetActionText(AvailableActionModel action, ClientGameState gameState)
    {
        ClientCardInstance card = gameState.GetCardInstanceById(action.Card1Id);
        ClientCardInstance card2 = gameState.GetCardInstanceById(action.Card2Id);
        ClientCorpServer server = gameState.GetServerById(action.ServerId);
        switch (action.Type)
        {
            case PlayerActionType.Activate:
                // Uses the card's ability text when it has one for this ability id, otherwise
                // shows the raw ability id.
                return card.AbilityTextMap.ContainsKey(action.AbilityId) ?
                    $"Activate {card}: {card.AbilityTextMap[action.AbilityId]}" :
                    $"Activate {card}: New Style PA: {action.AbilityId}";
            case PlayerActionType.Advance:
                return $"Advance {card}";
            case PlayerActionType.ClickForCredit:
                return "Click for credit";
            case PlayerActionType.PassPrevention:
                return "Pass Prevention";
            case PlayerActionType.PassPriority:
                return "Pass Priority";
            case PlayerActionType.Rez:
                return $"Rez {card}";
            case PlayerActionType.ClickToDraw:
                return "Click to draw";
            case PlayerActionType.PlayEventOrOp:
                return $"Play {card}{(card2 != null ? $" on {card2}" : "")}";
            case PlayerActionType.Purge:
                return "Purge virus counters";
            case PlayerActionType.TagTrash:
                return $"Trash {card}";
            case PlayerActionType.InstallRunner:
                return $"Install {card}{(card2 != null ? $" on {card2}" : "")}";
            case PlayerActionType.InstallCorp:
                // Corp installs read as hosting when a second card is given, otherwise as an
                // install to a new remote when no server resolves, otherwise to the named server.
                return card2 != null ? $"Host {card} on {card2}" : server == null ? $"Install {card} to new remote" : $"Install {card} to {server}";
            case PlayerActionType.Run:
                return $"Run {server}";
            case PlayerActionType.ShakeTag:
                return "Shake Tag";
            case PlayerActionType.Score:
                return $"Score {card}";
            case PlayerActionType.SelectTrigger:
                return $"Trigger {card} ({action.TriggerId})";
            case PlayerActionType.Wish:
                return "Wish";
            case PlayerActionType.BasicAccessTrash:
                return "Trash Accessed Card (basic)";
            case PlayerActionType.StealAccessedCard:
                return "Steal Accessed Card";
            case PlayerActionType.ReturnAccessedCard:
                return "Return Accessed Card";
            default:
                // Any action type without its own case is shown with its enum name, so new types
                // still get a visible button.
                return $"??? - {action.Type}";
        }
    }

    private string mText = "";
    public class CreditAllocationEntry//We need to differentiate between 2 credits from 1 card and 1 + 1 (or 0 + 2).
    {
        /// <summary>
        /// The source as offered, whose Amount is the most it can pay.
        /// </summary>
        public CreditSource Source;
        /// <summary>
        /// How much the player has assigned to this source so far, kept between 0 and Source.Amount
        /// by the plus and minus buttons.
        /// </summary>
        public int Amount;
    }
}
