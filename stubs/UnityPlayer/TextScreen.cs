// Stand-in for the Unity player's screen (no such class in Unity): what the UI shows, as numbered lines of text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public class TextScreen
    {
        private List<Button> mButtons = new List<Button>();

        public static bool MatchHasEnded()
        {
            return UnityEngine.Object.FindObjectOfType<MatchEndPanel>() != null;
        }

        public void Print()
        {
            Console.WriteLine("-- IMGUI --");
            foreach (var control in GUIRecorder.Controls)
            {
                var state = control.Type == GUIControlType.Toggle ? (control.IsOn ? " [x]" : " [ ]") : "";
                var choices = control.Choices != null ? " {" + string.Join(" | ", control.Choices) + "} chosen " + control.Selected : "";
                var enabled = control.Enabled ? "" : " (disabled)";
                Console.WriteLine($"g{control.Index} {control.Type}{state} {Plain(control.Text)}{choices}{enabled}");
            }

            Console.WriteLine("-- UI --");
            foreach (var text in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => !OnCard(t.transform) && !InButton(t.transform)))
            {
                Line(text.name, text.text);
            }
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !OnCard(t.transform) && !InButton(t.transform)))
            {
                Line(text.name, text.text);
            }
            foreach (var field in UnityEngine.Object.FindObjectsOfType<TMP_InputField>())
            {
                Console.WriteLine($"{field.name}: [{field.text}]");
            }
            foreach (var dropdown in UnityEngine.Object.FindObjectsOfType<TMP_Dropdown>())
            {
                Console.WriteLine($"{dropdown.name}: {{{string.Join(" | ", dropdown.options.Select((o, i) => i + " " + o.text))}}} chosen {dropdown.value}");
            }
            foreach (var toggle in UnityEngine.Object.FindObjectsOfType<Toggle>())
            {
                Console.WriteLine($"{toggle.name}: {(toggle.isOn ? "[x]" : "[ ]")}{(toggle.interactable ? "" : " (disabled)")}");
            }

            var pressables = FindPressables();
            for (var i = 0; i < pressables.Count; i++)
            {
                var label = pressables[i].GetComponentsInChildren<TMP_Text>().Select(t => t.text).FirstOrDefault(t => !string.IsNullOrWhiteSpace(t));
                Console.WriteLine($"p{i} {pressables[i].GetType().Name} {Plain(label ?? pressables[i].name)}");
            }

            mButtons = UnityEngine.Object.FindObjectsOfType<Button>().ToList();
            for (var i = 0; i < mButtons.Count; i++)
            {
                Console.WriteLine($"b{i} {Label(mButtons[i])}{(mButtons[i].interactable ? "" : " (disabled)")}");
            }
        }

        public bool ClickButton(string numberOrLabel)
        {
            var button = int.TryParse(numberOrLabel, out var index) && index >= 0 && index < mButtons.Count
                ? mButtons[index]
                : UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => Label(b) == numberOrLabel);
            if (!button || !button.gameObject.activeInHierarchy || !button.interactable)
            {
                return false;
            }
            button.onClick.Invoke();
            return true;
        }

        public bool Press(int index)
        {
            var pressables = FindPressables();
            if (index < 0 || index >= pressables.Count)
            {
                return false;
            }
            ((UnityEngine.EventSystems.IPointerDownHandler)pressables[index]).OnPointerDown(null);
            return true;
        }

        public bool SetInput(string name, string text)
        {
            var field = UnityEngine.Object.FindObjectsOfType<TMP_InputField>().FirstOrDefault(f => f.name == name);
            if (!field)
            {
                return false;
            }
            field.text = text;
            return true;
        }

        public bool Choose(string name, int index)
        {
            var dropdown = UnityEngine.Object.FindObjectsOfType<TMP_Dropdown>().FirstOrDefault(d => d.name == name);
            if (!dropdown || index < 0 || index >= dropdown.options.Count)
            {
                return false;
            }
            dropdown.value = index;
            return true;
        }

        public bool SetToggle(string name, bool isOn)
        {
            var toggle = UnityEngine.Object.FindObjectsOfType<Toggle>().FirstOrDefault(t => t.name == name);
            if (!toggle || !toggle.interactable)
            {
                return false;
            }
            toggle.isOn = isOn;
            return true;
        }

        private static List<MonoBehaviour> FindPressables()
        {
            return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b is UnityEngine.EventSystems.IPointerDownHandler).ToList();
        }

        private static string Label(Button button)
        {
            var label = button.GetComponentsInChildren<TMP_Text>().Select(t => t.text)
                .Concat(button.GetComponentsInChildren<Text>().Select(t => t.text))
                .FirstOrDefault(t => !string.IsNullOrWhiteSpace(t));
            return Plain(string.IsNullOrEmpty(label) ? button.name : label);
        }

        private static void Line(string name, string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                Console.WriteLine($"{name}: {Plain(text)}");
            }
        }

        private static string Plain(string text)
        {
            text = Regex.Replace(text ?? "", "<sprite name=\"?([^\">]*)\"?>", "[$1]");
            return Regex.Replace(text, "<[^>]*>", "").Replace("\n", " / ");
        }

        private static bool OnCard(Transform transform)
        {
            for (; transform != null; transform = transform.parent)
            {
                if (transform.GetComponent<CardObject>() != null || transform.GetComponent<HandCardObject>() != null)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool InButton(Transform transform)
        {
            for (; transform != null; transform = transform.parent)
            {
                if (transform.GetComponent<Button>() != null)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
