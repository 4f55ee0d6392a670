/*
 * Predicate over a game session and a decision response; IsRunSuccess and IsRunOver below have
 * this shape.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    public delegate bool DecisionLogic(GameSession session, DecisionResponse decision);
}
