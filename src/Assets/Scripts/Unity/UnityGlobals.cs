/*
 * Public static flags with fixed defaults that any code can read or reassign at runtime.
 */
using UnityEngine;

public static class UnityGlobals {
    public static bool EnableDebugTools = false;
    public static bool IgnoreVersionMismatch = false;
    public static bool ShowNameplates = true;
    public static bool UseFullCardsOnBoard = false;
}
