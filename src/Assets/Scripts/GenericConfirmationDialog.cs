/*
 * Shows a message with a custom confirm label, runs the callback on confirm and hides on either
 * button; clearing listeners on each call keeps earlier callbacks from stacking up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GenericConfirmationDialog : MonoBehaviour
{
    [SerializeField]
    Button mConfirmButton;

    [SerializeField]
    Button mCancelButton;

    [SerializeField]
    TextMeshProUGUI mMessageText;

    public void ShowConfirmCancel(string messageText, string confirmText, Action onConfirm)
    {
        gameObject.SetActive(true);
        mMessageText.text = messageText;
        // The label is the first TextMeshProUGUI found under the confirm button.
        mConfirmButton.GetComponentInChildren<TextMeshProUGUI>().text = confirmText;
        mConfirmButton.onClick.RemoveAllListeners();
        mConfirmButton.onClick.AddListener(() => {
            // The callback runs before the dialog hides itself.
            onConfirm();
            gameObject.SetActive(false);
        });
        mCancelButton.onClick.RemoveAllListeners();
        mCancelButton.onClick.AddListener(() => {
            gameObject.SetActive(false);
        });
    }
}
