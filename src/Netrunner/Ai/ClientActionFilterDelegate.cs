/*
 * Predicate that judges one available action in a game state, given the full list of actions it
 * came from.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    public delegate bool ClientActionFilterDelegate(CGameState gameState, AvailableActionModel action, List<AvailableActionModel> actions);
}
