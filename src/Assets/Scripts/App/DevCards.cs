/*
 * Supplies a card list for development use; each call returns a new, empty list.
 */
using System.Collections.Generic;

public static class DevCards
{
    public static List<CardInfo> GetCards()
    {
        return new List<CardInfo>();
    }
}
