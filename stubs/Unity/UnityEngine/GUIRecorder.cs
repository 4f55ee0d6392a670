// Stand-in only (no such class in Unity): records what each OnGUI call draws in a frame, in order, so the host can show
// it as text, and carries one action the host asks for (click a button or toggle, type into a text field, pick in a
// selection grid) to the control with the same index and text in the next frame's OnGUI pass. A request names a
// control of the last pass (false if there is none of that kind there); ActionApplied tells whether it took effect.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum GUIControlType
    {
        Label,
        Button,
        Toggle,
        TextField,
        SelectionGrid
    }

    public sealed class GUIControl
    {
        public int Index;
        public GUIControlType Type;
        public string Text;
        public string[] Choices;
        public bool IsOn;
        public int Selected;
        public bool Enabled;
        public Color Color;
        public int Row;
        public string Name;
        public MonoBehaviour Owner;
    }

    public static class GUIRecorder
    {
        private static List<GUIControl> sRecording = new List<GUIControl>();
        private static MonoBehaviour sOwner;
        private static int sRow;
        private static int sHorizontalDepth;
        private static string sNextName;

        private static GUIControlType sActionType;
        private static int sActionIndex = -1;
        private static string sActionKey;
        private static string sActionText;
        private static int sActionChoice;

        public static IReadOnlyList<GUIControl> Controls { get; private set; } = new List<GUIControl>();

        public static bool ActionApplied { get; private set; }

        public static bool Click(int index)
        {
            return Request(index, text: null, choice: 0, GUIControlType.Button, GUIControlType.Toggle);
        }

        public static bool SetText(int index, string text)
        {
            return Request(index, text, 0, GUIControlType.TextField);
        }

        public static bool Choose(int index, int choice)
        {
            return Request(index, null, choice, GUIControlType.SelectionGrid);
        }

        private static bool Request(int index, string text, int choice, params GUIControlType[] types)
        {
            ActionApplied = false;
            sActionIndex = -1;
            if (index < 0 || index >= Controls.Count || Array.IndexOf(types, Controls[index].Type) < 0)
            {
                return false;
            }
            GUIControl control = Controls[index];
            sActionIndex = index;
            sActionType = control.Type;
            sActionKey = Key(control);
            sActionText = text;
            sActionChoice = choice;
            return true;
        }

        private static string Key(GUIControl control)
        {
            switch (control.Type)
            {
                case GUIControlType.TextField:
                    return control.Name ?? "";
                case GUIControlType.SelectionGrid:
                    return string.Join("\n", control.Choices);
                default:
                    return control.Text;
            }
        }

        internal static void BeginPass()
        {
            sRecording = new List<GUIControl>();
            sRow = 0;
            GUI.enabled = true;
            GUI.color = Color.white;
        }

        internal static void BeginBehaviour(MonoBehaviour owner)
        {
            sOwner = owner;
            sHorizontalDepth = 0;
            sNextName = null;
            GUI.enabled = true;
            GUI.color = Color.white;
        }

        internal static void EndPass()
        {
            Controls = sRecording;
            sActionIndex = -1;
            sOwner = null;
        }

        internal static void SetNextName(string name)
        {
            sNextName = name;
        }

        internal static void BeginHorizontal()
        {
            if (sHorizontalDepth == 0)
            {
                sRow++;
            }
            sHorizontalDepth++;
        }

        internal static void EndHorizontal()
        {
            if (sHorizontalDepth > 0)
            {
                sHorizontalDepth--;
            }
        }

        internal static GUIControl Record(GUIControlType type, string text)
        {
            if (sHorizontalDepth == 0)
            {
                sRow++;
            }
            GUIControl control = new GUIControl
            {
                Index = sRecording.Count,
                Type = type,
                Text = text ?? "",
                Enabled = GUI.enabled,
                Color = GUI.color,
                Row = sRow,
                Name = sNextName,
                Owner = sOwner
            };
            sNextName = null;
            sRecording.Add(control);
            return control;
        }

        internal static bool TakeAction(GUIControl control)
        {
            if (control.Index != sActionIndex || control.Type != sActionType || Key(control) != sActionKey || !control.Enabled)
            {
                return false;
            }
            sActionIndex = -1;
            ActionApplied = true;
            return true;
        }

        internal static string ActionText
        {
            get { return sActionText; }
        }

        internal static int ActionChoice
        {
            get { return sActionChoice; }
        }
    }
}
