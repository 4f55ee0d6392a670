/*
 * Shows a card image with one button per available action, and reports either the chosen action
 * through ActionChosen or a dismissal through Closed. Buttons are pooled in mAbilityPickerButtons:
 * DisplayCardActions grows the pool by cloning the first button, rebinds each visible button to
 * its action, and hides any surplus from earlier, longer lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Protocol;
using UnityEngine;
using UnityEngine.UI;

public class AbilityPickerHud : MonoBehaviour
{
    public Action<AvailableActionModel> ActionChosen;
    public Action Closed;
    [SerializeField] private Button mAbilityPickerFirstButton;
    [SerializeField] private Button mCloseButton;
    [SerializeField] private Transform mCardImage;

    private void Awake()
    {
        mCloseButton.onClick.AddListener(Close);
        // The field initializer has already created the list, so the scene's own button becomes
        // pool entry zero and the template for clones.
        mAbilityPickerButtons.Add(mAbilityPickerFirstButton);
    }

    public bool IsOpen()
    {
        return this.gameObject.activeInHierarchy;
    }

    public void DisplayCardActions(List<AvailableActionModel> actions, List<string> actionText,
        Texture2D cardImage)
    {
        this.gameObject.SetActive(true);
        // Single throws unless the card image holds exactly one MeshRenderer.
        mCardImage.GetComponentsInChildren<MeshRenderer>().Single().material.mainTexture = cardImage;
        while (mAbilityPickerButtons.Count < actions.Count)
        {
            var button = Instantiate(mAbilityPickerFirstButton);
            mAbilityPickerButtons.Add(button);
            button.transform.SetParent(mAbilityPickerFirstButton.transform.parent, false);
        }

        for (int i = 0; i < mAbilityPickerButtons.Count; i++)
        {
            var button = mAbilityPickerButtons[i];
            if (i < actions.Count)
            {
                AvailableActionModel action = actions[i];
                // actionText is indexed in step with actions, so it needs at least actions.Count
                // entries.
                button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = actionText[i];
                button.gameObject.SetActive(true);
                // Pooled buttons keep listeners from earlier calls, so clearing them stops a click
                // from also firing stale actions.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    ActionChosen?.Invoke(action);
                    // Picking an action hides the picker without raising Closed, which only the
                    // close button triggers.
                    gameObject.SetActive(false);
                });
            }
            else
            {
                button.gameObject.SetActive(false);
            }
        }
    }

    private void Close()
    {
        this.gameObject.SetActive(false);
        Closed?.Invoke();
    }

    private List<Button> mAbilityPickerButtons = new List<Button>();
}
