using System.Collections.Generic;

public static class SpoilerCards
{
    public static List<CardInfo> GetCards()
    {
        return new List<CardInfo>();
    }
}
