using Netrunner.Engine;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Used as a general purpose way to pay costs, and as a way to know if effects can legally be paid by
/// either playing, activating, etc.
/// This struct can used in a number of way:
/// - As the "cost" of an ability or event on cards
/// - As the "cost" to jack out
/// - As the "cost" to take an interactive window action in a run, e.g. paid abilities in a run
/// - As the "cost" of a click-time action e.g. purge
/// - As the "cost" of trashing a runner card
/// - As the "cost" of using a subroutine
/// NOTE: some values can be negative to represent compensation you get from the thing you're interacting with.E.g. Houdini being used to derezz the ice gives (-3, -1, None)
/// </summary>
public struct Costs
{
  /// <summary>
  /// These statics are mutable fields. Costs is a struct, so reading one copies its value fields,
  /// but list fields such as EffectCosts are still shared references.
  /// </summary>
  public static Costs ONE_CLICK = new Costs { Clicks = 1 };
  public static Costs NONE = new Costs();
  public static Costs SHAKE_TAG = new Costs { Credits = 2, Clicks = 1 };
  public static Costs TRASH_RESOURCE = new Costs { Credits = 2, Clicks = 1 };
  public static Costs ADVANCE = new Costs { Credits = 1, Clicks = 1 };
  public static Costs PURGE = new Costs { Clicks = 3 };
  public static Costs TRASH = new Costs { TrashThis = true };
  public static Costs ONE_POWER_COUNTER = new Costs() { PowerCounters = 1 };
  public static Costs REMOVE_THIS_FROM_GAME = new Costs
  {
    EffectCosts = new List<EffectCost>
  {
    new EffectCost
    {
      EffectsFunc = (data, cards) =>
      {
        // The selected cards are ignored; only the source card is removed from the game.
        return new List<RulesEffect> { MoveCardsEffect.CreateRemoveFromGame(data.SourceCard) };
      }
    }
  }
  };

  #region Some standard costs you can build

  public static Costs FromCredits(int amount)
  {
    return new Costs { Credits = amount };
  }
  #endregion

  public int Credits;
  public int Clicks;
  public int VirusCounters;
  public int PowerCounters;
  public int AgendaCounters;
  public int AdvancementTokens;
  public bool TrashThis;

  public class EffectCostContext
  {
    public EffectCostContext(GameSession gameSession, CardInstance sourceCard, Ability sourceAbility, AbilityInvocationData abilityInvocationData)
    {
      mGameSession = gameSession;
      SourceCard = sourceCard;
      SourceAbility = sourceAbility;
      AbilityInvocationData = abilityInvocationData;
    }

    private GameSession mGameSession;

    public CGameState GameState { get { return mGameSession.GameState; } }
    public TimingEngine TimingEngine { get { return mGameSession.TimingEngine; } }

    public CardInstance SourceCard { get; private set; } // If the cost was defined on a card instance (e.g. Corroder).  Null if not available.
    public Ability SourceAbility { get; private set; } // If the cost is to be paid after activating a specific ABility.  Null if not available.
    public AbilityInvocationData AbilityInvocationData { get; private set; }
  }

  public class XCostContext : EffectCostContext // Intentionally derived from the above, since EffectCosts are contained and recursive
  {
    public XCostContext(GameSession gameSession, CardInstance sourceCard, Ability sourceAbility, AbilityInvocationData abilityInvocationData, int candidateX) :
      base(gameSession, sourceCard, sourceAbility, abilityInvocationData)
    {
      CandidateX = candidateX;
    }

    public int CandidateX { get; private set; }
  }

  public Func<XCostContext, bool> XCredits; // If set, you may pay as many Credits as you like as decided by the Action.  You wlll always see a NotEnoughResources error in this case.

  public class EffectCost
  {
    public Func<EffectCostContext, bool> CanBePaidFunc; // This Cost is optionally declared true/false by calling this func
    public Func<EffectCostContext, List<CardInstance>> SelectionFunc; // This Cost means some set of cards must be selected from the given CardsInSelectionStack. This function tells use which cards are available when asked
    public Func<EffectCostContext, List<CardInstance>, List<RulesEffect>> EffectsFunc; // This Cost means these effects must be executed in the course of paying this. It's assumed paying the cost is just invoking these effects.  The arguments to this func are any currently selected cards
    public int Min;
    public int Max; // If Min==Max==n, these cards are required to pay the cost.

    public List<EffectCost> AsList()
    {
      return new List<EffectCost>
      {
        this
      };
    }
    public Costs AsCosts()
    {
      return new Costs
      {
        EffectCosts = new List<EffectCost>
        {
          this
        }
      };
    }

    /// <summary>
    /// Min equals Max, so exactly count cards must be selected and all of them are trashed.
    /// </summary>
    public static EffectCost Trash(int count, Func<EffectCostContext, List<CardInstance>> selectionFunc, string description)
    {
      return new EffectCost
      {
        Min = count,
        Max = count,
        SelectionFunc = selectionFunc,
        EffectsFunc = (effectCostData, cards) => new List<RulesEffect> { new TrashEffect(cards) },
        Description = description
      };
    }

    /// <summary>
    /// This adapts a selector that only needs the game state to the context-based signature.
    /// </summary>
    public static EffectCost Trash(int count, Func<CGameState, List<CardInstance>> selectionFunc, string description)
    {
      return new EffectCost
      {
        Min = count,
        Max = count,
        SelectionFunc = effectCostData => selectionFunc(effectCostData.GameState), // For card costs we only select from (state)
        EffectsFunc = (effectCostData, cards) => new List<RulesEffect> { new TrashEffect(cards) },
        Description = description
      };
    }

    public static EffectCost Forfeit()
    {
      // CanBePaidFunc and SelectionFunc use the same filter, so a payable cost always offers at
      // least one agenda. EffectsFunc forfeits only cards[0].
      return new EffectCost
      {
        Min = 1,
        Max = 1,
        CanBePaidFunc = data => data.GameState.CorpScorePile.Any(c=>c.CanBeForfeited()),
        SelectionFunc = data => data.GameState.CorpScorePile.Where(c => c.CanBeForfeited()).ToList(),
        EffectsFunc = (effectCostData, cards) => new List<RulesEffect> { MoveCardsEffect.CreateForfeitAgenda(cards[0]) },
        Description = "Forfeit 1 agenda"
      };
    }

    public string Description = "<Special Cost>";

    public override string ToString()
    {
      return Description;
    }
  }

  public List<EffectCost> EffectCosts;

  /// <summary>
  /// At least one of these Costs must be affordable to pay the cost. E.g. self-dedicated Datasucker.
  /// </summary>
  public List<Costs> Alternatives;

  /// <summary>
  /// thisOne is a copy of the struct, so clearing its Alternatives leaves this value untouched. The
  /// result is the base cost followed by each alternative as is; nested alternatives are not
  /// expanded. A base with two alternatives yields three entries.
  /// </summary>
  public List<Costs> GetFlattened()
  {
    var costItems = new List<Costs>();
    var thisOne = this;
    thisOne.Alternatives = null;
    costItems.Add(thisOne);
    if (Alternatives != null)
    {
      costItems.AddRange(Alternatives);
    }
    return costItems;
  }

  /// <summary>
  /// Alternatives are not checked. A null or empty EffectCosts list counts as none, and negative
  /// amounts make the cost not none.
  /// </summary>
  public bool IsNone()
  {
    return this.Credits == 0 &&
        this.Clicks == 0 &&
        this.VirusCounters == 0 &&
        this.PowerCounters == 0 &&
        this.AgendaCounters == 0 &&
        this.AdvancementTokens == 0 &&
        this.TrashThis == false &&
        this.XCredits == null &&
        (this.EffectCosts == null || this.EffectCosts.Count==0);
  }

  /// <summary>
  /// a is a by-value copy, so its fields can be changed freely. The lists are copied with ToList
  /// before AddRange so that a caller's list, including one held by a static such as
  /// REMOVE_THIS_FROM_GAME, is never extended. For example, SHAKE_TAG plus ADVANCE gives 3 credits
  /// and 2 clicks.
  /// </summary>
  public static Costs Combine(Costs a, Costs b)
  {
    a.AdvancementTokens += b.AdvancementTokens;
    a.AgendaCounters += b.AgendaCounters;
    a.Clicks += b.Clicks;
    a.Credits += b.Credits;
    a.PowerCounters += b.PowerCounters;
    a.VirusCounters += b.VirusCounters;
    // TrashThis is ORed, so combining two costs that both trash still trashes only once.
    Asserts.True(!a.TrashThis || !b.TrashThis, "Weird that we are combining two costs with TrashThis");
    a.TrashThis = a.TrashThis || b.TrashThis;
    // Only one XCredits function can survive; b's replaces a's.
    if (b.XCredits != null)
    {
      Asserts.True(a.XCredits == null, "Weird that we are combining two costs with XCredits");
      a.XCredits = b.XCredits;
    }
    if (b.EffectCosts != null)
    {
      if (a.EffectCosts == null)
      {
        // A fresh list is used here too, so b's list is never aliased into the result.
        a.EffectCosts = new List<EffectCost>();
      }
      else
      {
        a.EffectCosts = a.EffectCosts.ToList();
      }
      a.EffectCosts.AddRange(b.EffectCosts);
    }

    if (b.Alternatives != null)
    {
      if (a.Alternatives == null)
      {
        a.Alternatives = new List<Costs>();
      }
      else
      {
        a.Alternatives = a.Alternatives.ToList();
      }
      a.Alternatives.AddRange(b.Alternatives);
    }
    return a;
  }

  /// <summary>
  /// Credits are shown whenever they are non-zero, including negative compensation. Clicks repeat
  /// one sprite per click, so negative clicks show nothing. All singular counter entries come
  /// before the plural ones, alternatives are prefixed with " (or) ", and everything is joined with
  /// commas. SHAKE_TAG renders as the credit text "2" plus one click sprite.
  /// </summary>
  public override string ToString()
  {
    var strings = new List<string>();
    if (this.Credits != 0) { strings.Add(string.Format("{0}<sprite name=\"credit\">", this.Credits)); }
    for (int ii = 0; ii < this.Clicks; ii++) { strings.Add("<sprite name=\"click\">"); }
    if (this.PowerCounters == 1) { strings.Add("Hosted power counter"); }
    if (this.AdvancementTokens == 1) { strings.Add("Hosted advancement token"); }
    if (this.AgendaCounters == 1) { strings.Add("Hosted agenda counter"); }
    if (this.VirusCounters == 1) { strings.Add("Hosted virus counter"); }
    if (this.PowerCounters > 1) { strings.Add(string.Format("{0} hosted power counters", this.PowerCounters)); }
    if (this.AdvancementTokens > 1) { strings.Add(string.Format("{0} hosted advancement tokens", this.AdvancementTokens)); }
    if (this.AgendaCounters > 1) { strings.Add(string.Format("{0} hosted agenda counters", this.AgendaCounters)); }
    if (this.VirusCounters > 1) { strings.Add(string.Format("{0} hosted virus counters", this.VirusCounters)); }
    if (this.EffectCosts != null)
    {
      strings.AddRange(this.EffectCosts.Select(ec => ec.ToString()));
    }
    if (this.TrashThis) { strings.Add("TRASH"); }
    if (this.Alternatives != null)
    {
      strings.AddRange(this.Alternatives.Select(ac => " (or) " + ac.ToString()));
    }
    return string.Join(",", strings);
  }
}
