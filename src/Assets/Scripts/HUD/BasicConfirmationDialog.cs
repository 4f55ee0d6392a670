/*
 * Shows a message with cancel and confirm buttons; either button first hides the dialog and then
 * raises its matching callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasicConfirmationDialog : MonoBehaviour
{
    public Action CancelClicked;
    public Action ConfirmClicked;

    [SerializeField] private Button mCancelButton;
    [SerializeField] private Button mConfirmButton;
    [SerializeField] private TextMeshProUGUI mText;

    private void Awake()
    {
        mCancelButton.onClick.AddListener(() =>
        {
            // Hiding before the callback means a handler that reactivates the dialog is not undone
            // afterwards.
            this.gameObject.SetActive(false);
            CancelClicked?.Invoke();
        });
        mConfirmButton.onClick.AddListener(() =>
        {
            this.gameObject.SetActive(false);
            ConfirmClicked?.Invoke();
        });
    }

    public void SetText(string text)
    {
        mText.text = text;
    }
}
