/*
 * Strategy contract that maps each protocol DecisionRequest to a DecisionResponse.
 */
using Netrunner.Protocol;

public interface IStrategy
{
    DecisionResponse GetResponse(DecisionRequest req);
}
