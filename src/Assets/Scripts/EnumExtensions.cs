/*
 * Extension methods that turn engine enums into other values: the opposing side, display strings
 * for run, turn and encounter states, and the spending type matching a player action. Each method
 * is a standalone switch or comparison with no shared state, so they can be called in any order.
 */
using Netrunner.Engine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public static class EnumExtensions
{
  /// <summary>
  /// Runner and Corporation swap with each other; any other value, including None, yields
  /// PlayerSide.None rather than throwing.
  /// </summary>
  public static PlayerSide GetOpponent(this PlayerSide side)
  {
    if (side == PlayerSide.Runner)
    {
      return PlayerSide.Corporation;
    }
    if (side == PlayerSide.Corporation)
    {
      return PlayerSide.Runner;
    }
    return PlayerSide.None;
  }

  public static string GetPlayerFacingName(this RunState runState)
  {
    // Only states that open a window for the player get a real label. Listed internal states
    // return a "Does the player ever see this?" string carrying the enum name, and any unlisted
    // value falls to the "Missing entry" string, so a newly added state shows up by name in the
    // text instead of causing an exception.
    switch (runState)
    {
      case RunState.None:
        return "None";
      case RunState.Movement_JackOut:
        return "Jack Out Opportunity";
      case RunState.Movement_PaidAbility1:
        return "Pre-move Window";
      case RunState.Movement_PaidAbility2:
        return "Post-move Window";
      case RunState.Initiation_PaidAbility:
        return "Initiation Window";
      case RunState.ApproachIce_Window_RezIce:
        return "Approached Ice Rez Window";

      case RunState.Initiation_Announce:
      case RunState.ApproachIce_Trigger_ApproachIce:
      case RunState.Movement_Trigger_PassIce:
      case RunState.Movement_Trigger_ApproachServer:
      case RunState.Success_DeclareSuccessfulRun:
      case RunState.Success_Breach:
      case RunState.RunEnds_Complete:
      case RunState.RunnerEncountersIce:
        return string.Format("Does the player ever see this? ({0})", runState);
      default:
        return string.Format("Missing entry in GetPlayerFacingName() for {0}", runState);
    }
  }

  public static string GetPlayerFacingName(this TurnState turnState)
  {
    // Same scheme as for run states: the three windows per side get labels, the listed checkpoint
    // and action states get the "ever see this" text, and unknown values get the "Missing entry"
    // text.
    switch (turnState)
    {
      case TurnState.CorpPreTurnBeginsWindow:
        return "Corp Pre-Turn Window";
      case TurnState.CorpActionPhaseTimingWindow:
        return "Corp \"between actions\" Window";
      case TurnState.CorpPreEndOfTurnWindow:
        return "Corp Post-Discard Window";

      case TurnState.RunnerPreTurnBeginsWindow:
        return "Runner Pre-Turn Window";
      case TurnState.RunnerActionPhaseTimingWindow:
        return "Runner \"between actions\" Window";
      case TurnState.RunnerPreEndOfTurnWindow:
        return "Runner Post-Discard Window";

      case TurnState.None:
      case TurnState.CorpTurnInitialize:
      case TurnState.CorpTurnBeginsCheckpoint:
      case TurnState.CorpDrawCheckpoint:
      case TurnState.CorpAction:
      case TurnState.CorpEndActionPhaseCheckpoint:
      case TurnState.CorpDiscardAndCheckpoint:
      case TurnState.CorpEndOfTurnCheckpoint:
      case TurnState.RunnerTurnInitialize:
      case TurnState.RunnerTurnBegins:
      case TurnState.RunnerAction:
      case TurnState.RunnerEndActionPhaseCheckpoint:
      case TurnState.RunnerDiscard:
      case TurnState.RunnerEndOfTurn:
        return string.Format("Does the player ever see this? ({0})", turnState);
      default:
        return string.Format("Missing entry in GetPlayerFacingName() for {0}", turnState);
    }
  }

  public static string GetPlayerFacingName(this EncounterState encounterState)
  {
    // Of the encounter states, only ResolveUnbrokenSubroutines is marked as one the player should
    // not normally see.
    switch (encounterState)
    {
      case EncounterState.EncounterIceTrigger:
        return "Encounter Ice Triggers";
      case EncounterState.EncounteredIcePaidAbility:
        return "Icebreaking Window";
      case EncounterState.ResolveUnbrokenSubroutines:
        return string.Format("Does the player ever see this? ({0})", encounterState);
      default:
        return string.Format("Missing entry in GetPlayerFacingName() for {0}", encounterState);
    }
  }

  public static SpendingType ToSpendingType(this PlayerActionType actionType)
  {
    // Several actions can share one spending type; for example InstallRunner and InstallCorp both
    // give Install. TagTrash maps to TrashRunner while BasicAccessTrash maps to TrashCorp. Any
    // action not listed returns SpendingType.None instead of failing.
    switch (actionType)
    {
      case PlayerActionType.PlayEventOrOp:
        return SpendingType.Play;
      case PlayerActionType.InstallRunner:
      case PlayerActionType.InstallCorp:
        return SpendingType.Install;
      case PlayerActionType.Rez:
        return SpendingType.Rez;
      case PlayerActionType.Score:
        return SpendingType.Score;
      case PlayerActionType.Advance:
        return SpendingType.Advance;
      case PlayerActionType.Activate:
        return SpendingType.Use;
      case PlayerActionType.TagTrash:
        return SpendingType.TrashRunner;
      case PlayerActionType.BasicAccessTrash:
        return SpendingType.TrashCorp;
      case PlayerActionType.Run:
        return SpendingType.Run;
      case PlayerActionType.ShakeTag:
        return SpendingType.RemoveTag;
      default:
        return SpendingType.None;
    }
  }
}
