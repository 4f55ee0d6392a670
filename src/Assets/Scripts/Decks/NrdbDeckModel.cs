/*
 * Holds an imported deck: its name and copy counts keyed by card ID string.
 */
using System.Collections.Generic;

public class NrdbDeckModel
{
    public string name;
    public Dictionary<string, int> cards = new Dictionary<string, int>();
}
