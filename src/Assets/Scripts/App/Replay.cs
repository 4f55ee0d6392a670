/*
 * Holds what is needed to replay a match: the seed, both decks, the recorded responses and which
 * sides used AI.
 */
using System;
using System.Collections.Generic;

public class MessageWithArtificialDelay {
    public float DelayInMs;
    public string MessageString;
}

public class Replay {
    public int RandomSeed;
    public List<string> CorpDeck;
    public List<string> RunnerDeck;
    public List<string> ResponseStrings = new List<string>();
    public Guid MatchId;
    public string GitCommit;
    public bool UsingCorpAi;
    public bool UsingRunnerAi;
}
