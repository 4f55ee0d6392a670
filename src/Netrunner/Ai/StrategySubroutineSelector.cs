/*
 * Scores the subroutine text of ice cards for an AI by parsing each text into a tree with
 * SubroutineTreeMaker and walking it recursively. Evaluate dispatches on node type to sequence,
 * IF, UNLESS, OR, action and condition handlers. Each handler returns an EvalResult holding a
 * score, an end-the-run certainty and whether it can apply, and parent nodes combine their
 * children's results. Action text is matched by keyword and priced through ActionScore against the
 * game state, while condition text is checked against tags, credits and threat level. An
 * EvaluationContext carries the state, the desired ETR intent and a key set shared by nested
 * contexts, so re-entering the same node under the same source id is reported as blocked instead
 * of evaluated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Ai
{
    /// <summary>
    /// Holds no static state; all per-call state lives in an EvaluationContext and in the
    /// EvalResult trees built during one call.
    /// </summary>
    public static class StrategySubroutineSelector
    {
        /// <summary>
        /// Used both as a node's computed ETR and as the intent callers select for; selection
        /// compares by equality, so an Undefined intent only matches results whose own ETR is
        /// Undefined.
        /// </summary>
        public enum EtrCertainty
        {
            Undefined, // not yet known
            None,     // definitely cannot apply
            Definite, // certainly ETR
            Uncertain // maybe ETR (other-colour conditions)
        }
        /// <summary>
        /// Three-valued applicability; Unknown covers condition text EvaluateCondition does not
        /// recognise and actions whose effect cannot be judged from state.
        /// </summary>
        public enum ConditionResult
        {
            False,
            True,
            Unknown
        }

        /// <summary>
        /// Carries what every node evaluation needs; the key set is the only mutable part and is
        /// shared by reference down the nesting chain.
        /// </summary>
        public sealed class EvaluationContext
        {
            public CGameState GameState { get; }
            public EtrCertainty DesiredIntent { get; }
            public HashSet<string> ActiveKeys { get; }
            public string SourceId { get; }

            /// <summary>
            /// State is required; a null sourceId becomes "root" and a null key set becomes a fresh
            /// one, so only CreateNested passes in an existing set.
            /// </summary>
            public EvaluationContext(CGameState state, EtrCertainty desiredIntent, string sourceId = "root", HashSet<string> activeKeys = null)
            {
                GameState = state ?? throw new ArgumentNullException(nameof(state));
                DesiredIntent = desiredIntent;
                SourceId = sourceId ?? "root";
                ActiveKeys = activeKeys ?? new HashSet<string>();
            }

            // Child contexts share the active key set so recursion is detected across nesting
            public EvaluationContext CreateNested(string sourceIdForChild)
            {
                // The child keeps the parent's intent and game state and only changes the source
                // id, which becomes the prefix of every key built in Evaluate.
                return new EvaluationContext(GameState, DesiredIntent, sourceIdForChild, ActiveKeys);
            }

            /// <summary>
            /// Leaves the set untouched when the key is already active, which is the signal
            /// Evaluate uses to stop re-entering a node.
            /// </summary>
            public bool EnterKey(string key)
            {
                if (ActiveKeys.Contains(key)) return false;
                ActiveKeys.Add(key);
                return true;
            }

            public void ExitKey(string key)
            {
                // Called from a finally block in Evaluate, so the set returns to its earlier
                // contents even if a handler throws.
                ActiveKeys.Remove(key);
            }
        }

        /// <summary>
        /// Mutable result tree mirroring the evaluated nodes; parents read Score, Etr and CanApply
        /// from children, and Children keeps the sub-results for PrintTree.
        /// </summary>
        private sealed class EvalResult
        {
            public SubroutineTreeNode Node;
            public int Score;
            public EtrCertainty Etr;
            public bool IsRecursionBlocked;
            /// <summary>
            /// Defaults to Unknown, so a result built without setting it counts as possibly
            /// applicable in every filter that only excludes False.
            /// </summary>
            public ConditionResult CanApply = ConditionResult.Unknown;
            public List<EvalResult> Children = new List<EvalResult>();
        }

        /// <summary>
        /// When parentEvalCtx is given, its state and intent are used and the gameState and
        /// desiredEtrIntent arguments have no effect.
        /// </summary>
        public static (int Score, EtrCertainty Etr) GetAggregateSubroutineScore(
            CGameState gameState,
            string text,
            StrategySubroutineSelector.EtrCertainty desiredEtrIntent = StrategySubroutineSelector.EtrCertainty.Definite,
            EvaluationContext parentEvalCtx = null)
        {
            var tree = SubroutineTreeMaker.ParseSubroutine(text);
            var ctx = parentEvalCtx ?? new EvaluationContext(gameState, desiredEtrIntent, "root");
            var res = Evaluate(tree, ctx);
            return (res.Score, res.Etr);
        }

        // ---- Core evaluation over a node ----
        private static EvalResult Evaluate(SubroutineTreeNode node, EvaluationContext ctx)
        {
            // Example key: "root:ACTION:end the run". Siblings with equal text do not collide
            // because each exits before the next enters; only an ancestor still being evaluated
            // with the same key blocks.
            var key = $"{ctx.SourceId}:{node.Type}:{(node.Text ?? "").ToLowerInvariant()}";
            if (!ctx.EnterKey(key))
            {
                // recursion blocked: show inert here
                return new EvalResult { Node = node, Score = int.MinValue, Etr = EtrCertainty.Undefined, CanApply = ConditionResult.Unknown, IsRecursionBlocked = true };
            }

            try
            {
                // Node types are matched as exact strings; any other type scores 0 with ETR None
                // and Unknown applicability.
                switch (node.Type)
                {
                    case "SEQUENCE": return EvalSequence(node, ctx);
                    case "IF": return EvalIf(node, ctx);
                    case "UNLESS": return EvalUnless(node, ctx);
                    case "OR": return EvalOr(node, ctx);
                    case "ACTION": return EvalAction(node, ctx);
                    case "CONDITION": return EvalConditionNode(node, ctx);
                    default: return new EvalResult { Node = node, Score = 0, Etr = EtrCertainty.None, CanApply = ConditionResult.Unknown };
                }
            }
            finally
            {
                ctx.ExitKey(key);
            }
        }

        /// <summary>
        /// Children are evaluated in order against the same context. An empty sequence sums to 0,
        /// aggregates to ETR None, and gets CanApply False because All is true on no elements.
        /// </summary>
        private static EvalResult EvalSequence(SubroutineTreeNode node, EvaluationContext ctx)
        {
            var kids = node.Children.Select(c => Evaluate(c, ctx)).ToList();
            // Sequence: totals & certainty & apply all
            int totalScore = kids.Sum(r => r.Score);
            var etr = AggregateEtr(kids.Select(c => c.Etr));
            // One True child makes the whole sequence True. Example: children True and False give
            // True; False and Unknown give Unknown.
            var canApply = kids.Any(c => c.CanApply == ConditionResult.True) ? ConditionResult.True
                            : kids.All(c => c.CanApply == ConditionResult.False) ? ConditionResult.False
                            : ConditionResult.Unknown;
            return new EvalResult { Node = node, Score = totalScore, Etr = etr, CanApply = canApply, Children = kids };
        }

        /// <summary>
        /// Only a condition that EvaluateCondition resolves to False suppresses the THEN block's
        /// score; Unknown keeps the full score but marks the ETR Uncertain.
        /// </summary>
        private static EvalResult EvalIf(SubroutineTreeNode node, EvaluationContext ctx)
        {
            // Text = condition, Children[0] = THEN block
            var condRes = EvaluateCondition(node.Text, ctx);
            // A missing THEN block becomes an empty ACTION, which EvalAction's fallback scores as
            // 2 with Uncertain ETR.
            var thenNode = node.Children.FirstOrDefault() ?? new SubroutineTreeNode { Type = "ACTION", Text = "" };
            EvalResult applied;
            if (condRes == ConditionResult.True)
            {
                applied = Evaluate(thenNode, ctx);
            }
            else if (condRes == ConditionResult.False)
            {
                applied = new EvalResult { Node = thenNode, Score = 0, Etr = EtrCertainty.None, CanApply = ConditionResult.False };
            }
            else // Unknown (other colour)
            {
                var eval = Evaluate(thenNode, ctx);
                // The THEN result keeps its score and CanApply, but its ETR becomes Uncertain
                // whatever it was, even None, so a plain damage subroutine under an unrecognised
                // condition still reads as possible ETR.
                applied = CloneWithEtr(eval, EtrCertainty.Uncertain);
            }

            // Condition pseudo-node (score 0). ETR reflects whether this IF is definite/uncertain/none.
            var condNode = new EvalResult
            {
                Node = new SubroutineTreeNode { Type = "CONDITION", Text = node.Text },
                Score = 0,
                Etr = EtrCertainty.Undefined,
                CanApply = condRes
            };

            // The condition pseudo-node sits only in Children for display; the IF's own score, ETR
            // and applicability are copied from the THEN result.
            return new EvalResult
            {
                Node = node,
                Score = applied.Score,          // IF contributes its THEN score
                Etr = applied.Etr,              // reflect conditional nature
                CanApply = applied.CanApply,
                Children = new List<EvalResult> { condNode, applied }
            };
        }

        /// <summary>
        /// Takes the opposite polarity to EvalIf: the condition comes from the first child, the
        /// action from this node's own Text, and a True condition suppresses the action.
        /// </summary>
        private static EvalResult EvalUnless(SubroutineTreeNode node, EvaluationContext ctx)
        {
            // Unless(X) blocks the action when condition X is true.
            var condNode = node.Children.FirstOrDefault() ?? new SubroutineTreeNode { Type = "CONDITION", Text = "" };
            var condRes = EvaluateCondition(condNode.Text, ctx);
            // Re-typing the text as ACTION sends it through EvalAction's keyword matching instead
            // of back into EvalUnless.
            var innerAction = new SubroutineTreeNode { Type = "ACTION", Text = node.Text }; // wraps the action text captured beside Unless in parse

            EvalResult applied;
            // A True condition gives zero score, ETR None and CanApply False, so parent OR and
            // sequence nodes treat this branch as unable to fire.
            if (condRes == ConditionResult.True)
            {
                // Cannot apply, like "If the Corp is tagged"
                // Just null this
                applied = new EvalResult { Node = innerAction, Score = 0, Etr = EtrCertainty.None, CanApply = ConditionResult.False };
            }
            else if (condRes == ConditionResult.False)
            {
                // Condition is false, work normally
                applied = Evaluate(innerAction, ctx);
            }
            else // Unknown
            {
                // Work like if False but it is not sure
                var eval = Evaluate(innerAction, ctx);
                // Unknown is handled like False but downgraded to Uncertain ETR, keeping the
                // action's score.
                applied = CloneWithEtr(eval, EtrCertainty.Uncertain);
            }

            return new EvalResult
            {
                Node = node,
                Score = applied.Score,
                Etr = applied.Etr,
                CanApply = applied.CanApply,
                Children = { applied
                }
            };
        }


        /// <summary>
        /// Expects at least two children; only the first two are evaluated, and both are always
        /// evaluated before the choice is made.
        /// </summary>
        private static EvalResult EvalOr(SubroutineTreeNode node, EvaluationContext ctx)
        {
            var leftRes = Evaluate(node.Children[0], ctx);
            var rightRes = Evaluate(node.Children[1], ctx);

            // Unknown counts as activateable; a branch is ruled out only when it is known False.
            bool leftActivateable = leftRes.CanApply != ConditionResult.False;
            bool rightActivateable = rightRes.CanApply != ConditionResult.False;

            // ETR: follow the only applicable side, otherwise combine both
            EtrCertainty etr;
            // If exactly one side can fire, its ETR is taken directly. Example: left end the run
            // (Definite), right damage (None), both activateable: the mixed Definite gives
            // Uncertain.
            if (leftActivateable && !rightActivateable)
                etr = leftRes.Etr;
            else if (!leftActivateable && rightActivateable)
                etr = rightRes.Etr;
            else if (leftRes.Etr == EtrCertainty.Definite && rightRes.Etr == EtrCertainty.Definite)
                etr = EtrCertainty.Definite;
            else if (leftRes.Etr == EtrCertainty.Definite || rightRes.Etr == EtrCertainty.Definite)
                etr = EtrCertainty.Uncertain; // other-colour hides
            else if (leftRes.Etr == EtrCertainty.Uncertain || rightRes.Etr == EtrCertainty.Uncertain)
                etr = EtrCertainty.Uncertain;
            else
                etr = EtrCertainty.None;

            // Score
            int score;
            // Example: left 10 and right 4, both activateable with Uncertain ETR, gives (10 + 4) /
            // 2 = 7 using integer division; both Definite gives the max, 10. When neither side can
            // fire, the max is also used.
            if (leftActivateable && !rightActivateable)
                score = leftRes.Score;
            else if (!leftActivateable && rightActivateable)
                score = rightRes.Score;
            else if (leftActivateable && rightActivateable && etr == EtrCertainty.Uncertain)
                score = (leftRes.Score + rightRes.Score) / 2;
            else
                score = Math.Max(leftRes.Score, rightRes.Score);

            // Same three-way rule as EvalSequence: any True wins, all False gives False, otherwise
            // Unknown.
            var canApply = (leftRes.CanApply == ConditionResult.True || rightRes.CanApply == ConditionResult.True)
                ? ConditionResult.True
                : (leftRes.CanApply == ConditionResult.False && rightRes.CanApply == ConditionResult.False)
                    ? ConditionResult.False
                    : ConditionResult.Unknown;

            return new EvalResult
            {
                Node = node,
                Score = score,
                Etr = etr,
                CanApply = canApply,
                Children = { leftRes, rightRes }
            };
        }

        /// <summary>
        /// Shallow copy with a replaced ETR: the Children list is new but holds the same child
        /// result objects. A null source gives an empty Unknown result with score 0.
        /// </summary>
        private static EvalResult CloneWithEtr(EvalResult src, EtrCertainty newEtr)
        {
            if (src == null)
            {
                return new EvalResult
                {
                    Node = null,
                    Score = 0,
                    Etr = newEtr,
                    Children = new List<EvalResult>(),
                    CanApply = ConditionResult.Unknown
                };
            }
            return new EvalResult
            {
                Node = src.Node,
                Score = src.Score,
                Etr = newEtr,
                CanApply = src.CanApply,
                Children = src.Children != null ? new List<EvalResult>(src.Children) : new List<EvalResult>()
            };
        }

        /// <summary>
        /// Heuristic weights compared across subroutines; a higher value means a stronger effect
        /// for the side doing the choosing.
        /// </summary>
        public static class ActionScore
        {
            // End the run
            public static int EndTheRun(CGameState gameState)
            {
                // Worth 10 only while a run is in progress; outside a run (RunState.None) ending
                // it is worth 0.
                if (gameState.RunState != RunState.None) return 10;
                return 0;
            }
            // Core damage to runner or home brain Damage
            public static int CoreDamage(CGameState gameState, int num)
            {
                // Example: 2 core damage with GripCountForRevealOrTrash 5 gives 9 × 2 = 18; damage
                // above that count gives a flat 200.
                if (num <= gameState.GripCountForRevealOrTrash) return 9 * num;
                return 200; // Big if
            }
            // Run can not steal or trash
            public static int NoStealOrTrash(CGameState gameState)
            {
                // Scored only during a run, like EndTheRun.
                if (gameState.RunState != RunState.None) return 8;
                return 0;
            }
            // Trash n cards  (Pupperteer)
            public static int TrashInstalled(CGameState gameState, int num)
            {
                // Linear in the number of cards; EvalAction passes the smaller of the requested
                // amount and the target count.
                return 5 * num;
            }
            // Normal damage (Few scores because the runner takes choice)
            public static int NormalDamage(CGameState gameState, int num)
            {
                // Example: 3 net damage with a count of 5 gives 12; exceeding the count gives a
                // flat 100, half the core-damage value.
                if (num <= gameState.GripCountForRevealOrTrash) return 4 * num;
                return 100; // Big if
            }
            // Move Ice from outside to inside
            public static int InwardIce(CGameState gameState)
            {
                return 3;
            }

            // Give the runner n tags
            public static int GiveTags(CGameState gameState, int num)
            {
                // Extra points while the runner has few tags. Example: 1 tag at 0 tags gives 2 + 1
                // + 1 = 4; at 1 tag it gives 3; at 2 or more it gives 2.
                return (2 * num) + (gameState.Tags < 2 ? 1 : 0) + (gameState.Tags < 1 ? 1 : 0);
            }
            // Corp install cards
            public static int CorpInstall(CGameState gameState)
            {
                return 2;
            }
            // Corp rez ice
            public static int RezIce(CGameState gameState)
            {
                return 2;
            }
            public static int MoveCard(CGameState gameState)
            {
                return 2;
            }
            // Corp x credit
            public static int CorpCredit(CGameState gameState, int num)
            {
                return num;
            }

            // Take away runner credit
            public static int RunnerCredit(CGameState gameState, int num)
            {
                return num;
            }
            // Take away runner clicks
            public static int RunnerClick(CGameState gameState, int num)
            {
                // Each click is valued at twice a credit in RunnerCredit.
                return 2 * num;
            }
            // Grant agenda counter
            public static int Advancement(CGameState gameState)
            {
                return 1;
            }
            // Runner may jack out
            public static int MayJackOut(CGameState gameState)
            {
                // Negative, so a jack-out clause lowers the total of any sequence it sits in.
                return -1;
            }

        }

        // ---- Action nodes ----
        private static EvalResult EvalAction(SubroutineTreeNode node, EvaluationContext ctx)
        {
            // Branches are tried in order and the first keyword match wins. For example, a text
            // containing both "end the run" and "damage" is scored only as end the run.
            var text = (node.Text ?? "").ToLowerInvariant();
            int amount = 1;
            // Takes the first standalone number as the amount: "do 2 net damage" gives 2. Text
            // without a number keeps amount 1.
            var m = System.Text.RegularExpressions.Regex.Match(text, @"\b(\d+)\b");
            if (m.Success) amount = int.Parse(m.Groups[1].Value);
            int score = 0;
            EtrCertainty etr = EtrCertainty.None;
            // Stays Unknown only in the fallback branch; the pays-credit branch sets it to True or
            // False.
            ConditionResult applyable = ConditionResult.Unknown; // mostly true if in IF

            var state = ctx.GameState;

            // --- End the run ---
            if (text.Contains("end the run"))
            {
                score = ActionScore.EndTheRun(state);
                etr = EtrCertainty.Definite;
                // A Definite ETR is what lets this subroutine match a Definite intent in
                // ChooseBestSubroutineIndex and EvalResolve.
                applyable = ConditionResult.True;
            }
            // --- Jack-out indicator ---
            else if (text.Contains("the runner may jack out"))
            {
                score = ActionScore.MayJackOut(state);
                // Jack-out is marked Uncertain ETR because the runner makes the choice; its
                // negative score still lowers the total.
                etr = EtrCertainty.Uncertain;
                applyable = ConditionResult.True;
            }

            // --- Trash actions ---
            else if (text.Contains("trash"))
            {
                // Only the program text passes a type filter; other trash texts pass none.
                int count = 0;
                if (text.Contains("installed runner card"))
                {
                    count = CardStrategyHints.GetTrashTargetCount(state, amount, null, null);
                }
                else if (text.Contains("installed program"))
                {
                    count = CardStrategyHints.GetTrashTargetCount(state, amount, new List<CardType> { CardType.Program }, null);
                }
                else
                {
                    count = CardStrategyHints.GetTrashTargetCount(state, amount, null, null);
                }

                // Example: "trash 2 installed programs" with a returned count of 1 scores
                // TrashInstalled(1) = 5; a count of 0 makes the subroutine unable to apply.
                score = ActionScore.TrashInstalled(state, Math.Min(amount, count));
                applyable = count > 0 ? ConditionResult.True : ConditionResult.False;
                etr = EtrCertainty.None;
            }
            // --- Damage (core or normal) ---
            else if (text.Contains("damage"))
            {
                // Any "core" or "brain" in the text selects core damage; anything else counts as
                // normal damage.
                if (text.Contains("core") || text.Contains("brain"))
                    score = ActionScore.CoreDamage(state, amount);
                else
                    score = ActionScore.NormalDamage(state, amount);

                applyable = ConditionResult.True;
                etr = EtrCertainty.None;
            }
            // --- Tag infliction ---
            else if (text.Contains("give the runner") && text.Contains("tag"))
            {
                // Both substrings must be present, so text that mentions tags without "give the
                // runner" falls through to later branches.
                score = ActionScore.GiveTags(state, amount);
                applyable = ConditionResult.True;
                etr = EtrCertainty.None;
            }
            // --- Draw or add cards ---
            else if (text.Contains("draw") || text.Contains("add"))
            {
                // Matches "add" anywhere in the text and is checked before "install", so a text
                // with both is scored as a card move.
                score = ActionScore.MoveCard(state);
                applyable = ConditionResult.True;
                etr = EtrCertainty.None;
            }
            // --- Install ---
            else if (text.Contains("install"))
            {
                score = ActionScore.CorpInstall(state);
                applyable = ConditionResult.True;
                etr = EtrCertainty.None;
            }
            // --- Nested subroutine resolution ---
            else if (text.Contains("resolve") && text.Contains("subroutine"))
            {
                // An Unknown result from EvalResolve is raised to True, while a known False (no
                // usable ice or subroutine) stays False.
                var r = EvalResolve(node, ctx);
                if (r.CanApply != ConditionResult.False) r.CanApply = ConditionResult.True; // Resolve subroutines don't need real conditions.
                return r;
            }
            else if (text.Contains("pays") && text.Contains("credit"))
            {
                // Compares what the runner can spend against the encountered ice with the amount.
                // If the runner cannot pay, the score stays 0 and the branch is marked unable to
                // apply.
                if(state.GetTotalCreditsForExpenditure(PlayerSide.Runner, SpendingType.Use, state.EncounteredIce, null) >= amount)
                {
                    score = ActionScore.RunnerCredit(state, amount);
                    applyable = ConditionResult.True;
                }
                else
                {
                    applyable = ConditionResult.False;
                }
            }
            else if(text.Contains("loses") && text.Contains("credit"))
            {
                // Capped by the runner's base pool. Example: "loses 3 credits" with 2 credits
                // scores 2.
                score = ActionScore.RunnerCredit(state, Math.Min(amount, state.GetBaseCreditPoolForPlayer(PlayerSide.Runner)));
                applyable = ConditionResult.True;
            }
            else if (text.Contains("loses") && text.Contains("click"))
            {
                // The amount is recounted as the number of "click" occurrences, at least 1,
                // replacing the parsed number. Example: two occurrences with one remaining click
                // gives RunnerClick(1) = 2.
                amount = Math.Max(1, System.Text.RegularExpressions.Regex.Matches(text, "click").Count);
                score = ActionScore.RunnerClick(state, Math.Min(amount, state.GetRemainingClicks(PlayerSide.Runner)));
                applyable = ConditionResult.True;
            }
            // --- Default fallback ---
            else
            {
                // Unrecognised text still scores 2 and counts as possible ETR, which keeps it in
                // the OR and IF rules as a live option.
                score = 2;
                etr = EtrCertainty.Uncertain;
                applyable = ConditionResult.Unknown;
            }

            return new EvalResult
            {
                Node = node,
                Score = score,
                Etr = etr,
                CanApply = applyable
            };
        }

        // ---- Condition nodes ----
        private static EvalResult EvalConditionNode(SubroutineTreeNode node, EvaluationContext ctx)
        {
            // Used when a condition appears as its own tree node; IF and UNLESS call
            // EvaluateCondition directly on their texts.
            var cond = EvaluateCondition(node.Text, ctx);
            return new EvalResult
            {
                Node = node,
                Score = 0, // conditions score 0 on their own

                Etr = EtrCertainty.Undefined, // conditions just enable/disable their subtree
                CanApply = cond
            };
        }


        /// <summary>
        /// Checks run in order and the first keyword match decides. Numeric checks read the first
        /// digit run, so a matching text without digits makes int.Parse throw.
        /// </summary>
        private static ConditionResult EvaluateCondition(string text, EvaluationContext ctx)
        {
            var t = (text ?? "").ToLowerInvariant();
            var state = ctx.GameState;

            // True when the current threat level is at least the number. Example: "threat level 3"
            // at level 2 gives False.
            if (t.Contains("threat level"))
            {
                int threatLevel = int.Parse(System.Text.RegularExpressions.Regex.Match(t, @"\d+").Value);
                if (state.GetThreatLevel() < threatLevel) return ConditionResult.False;
                return ConditionResult.True;
            }
            if (t.Contains("the runner is tagged"))
            {
                // Any tag count above zero counts as tagged.
                if (state.Tags <= 0) return ConditionResult.False;
                return ConditionResult.True;
            }
            if (t.Contains("runner has at least") && t.Contains("tag"))
            {
                int tagLevel = int.Parse(System.Text.RegularExpressions.Regex.Match(t, @"\d+").Value);
                // Example: "at least 2 tags" with 1 tag gives False.
                if (state.Tags < tagLevel) return ConditionResult.False;
                return ConditionResult.True;
            }
            if (t.Contains("runner has") && t.Contains("<sprite name=\"credit\"> or less"))
            {
                int creditLevel = int.Parse(System.Text.RegularExpressions.Regex.Match(t, @"\d+").Value);
                // True when the runner's base pool is at most the number; the phrase must include
                // the credit sprite markup to match.
                if (state.GetBaseCreditPoolForPlayer(PlayerSide.Runner) > creditLevel) return ConditionResult.False;
                return ConditionResult.True;
            }

            return ConditionResult.Unknown;
        }

        // ---- Resolve subroutine (nested ice logic) ----
        private static EvalResult EvalResolve(SubroutineTreeNode node, EvaluationContext ctx)
        {
            // "another" excludes the encountered ice by reference, and "rezzed" limits candidates
            // to ice whose final subtypes appear in the space-stripped text.
            var state = ctx.GameState;
            bool another = node.Text.ToLowerInvariant().Contains("another");
            var current = state.GetEncounteredIce();
            // Spaces are stripped so a subtype name written with spaces in the card text can still
            // match the subtype's ToString form.
            string subtypeFilterText = node.Text.ToLowerInvariant().Replace(" ", "");
            var candidates = state.GetRezzedIce()
                .Where(i => (!another || i != current)
                       && (node.Text.ToLowerInvariant().Contains("rezzed") == false
                           || i.GetFinalSubtypes().Any(st => subtypeFilterText.Contains(st.ToString().ToLowerInvariant()))))
                .ToList();

            // No candidate ice means nothing to resolve, reported as known False so callers count
            // this branch as unable to fire.
            if (candidates.Count == 0)
            {
                return new EvalResult
                {
                    Node = node,
                    Score = 0,
                    Etr = EtrCertainty.None,
                    CanApply = ConditionResult.False
                };
            }

            var desired = ctx.DesiredIntent;


            // Evaluate each candidate's subroutines
            var candidateResults = new List<(EvalResult Result, object Source)>();
            // Each candidate's subroutines get source ids built from the ice's hash code, so if a
            // nested resolve comes back to the same ice and subroutine while it is still active,
            // its key is already in the shared set.
            foreach (var c in candidates)
            {
                var subs = c.GetFinalSubroutineTextList();
                // Ice with no subroutine text adds no candidates, so every candidate ice may be
                // skipped here.
                if (subs == null || subs.Count == 0) continue;

                var iceResolveKey = $"Resolve@{c.GetHashCode()}";
                var candidateCtx = ctx.CreateNested(iceResolveKey);

                for (int iSub = 0; iSub < subs.Count; iSub++)
                {
                    var t = SubroutineTreeMaker.ParseSubroutine(subs[iSub]);
                    var subCtx = candidateCtx.CreateNested($"ice#{c.GetHashCode()}:sub#{iSub}");
                    var r = Evaluate(t, subCtx);
                    candidateResults.Add((r, c));
                }
            }

            // Reached when every candidate ice had an empty subroutine list.
            if (candidateResults.Count == 0)
            {
                return new EvalResult { Node = node, Score = 0, Etr = EtrCertainty.None, CanApply = ConditionResult.False };
            }

            // Eval for the best option that activates the desired ETR and can happen
            var candidatesMatchingDesiredEtrAndActivateable = candidateResults
                .Where(t => t.Result.Etr == desired && t.Result.CanApply != ConditionResult.False && !t.Result.IsRecursionBlocked)
                .OrderByDescending(t => t.Result.Score)
                .ThenByDescending(t => ApplyRank(t.Result.CanApply))
                .ThenByDescending(t => EtrRank(t.Result.Etr))
                .ToList();


            // The first tier takes the highest score among results with the desired ETR that are
            // not known False and not blocked; since ETR is fixed by the filter, the EtrRank
            // tie-break cannot split them.
            if (candidatesMatchingDesiredEtrAndActivateable.Count > 0)
            {
                var best = candidatesMatchingDesiredEtrAndActivateable.First().Result;
                return new EvalResult
                {
                    Node = node,
                    Score = best.Score,
                    Etr = best.Etr,
                    CanApply = best.CanApply,
                    Children = { best
                    }
                };
            }

            // Eval best for subroutines that can be activated
            var candidateMatchingActivateable = candidateResults
                .Where(t => t.Result.CanApply != ConditionResult.False)
                .OrderByDescending(t => t.Result.Score)
                .ThenByDescending(t => ApplyRank(t.Result.CanApply))
                .ThenByDescending(t => EtrRank(t.Result.Etr))
                .ToList();

            EvalResult chosen = null;
            // The second tier drops the ETR match and the blocked check, but blocked results carry
            // int.MinValue and so sort last. If every result is known False, the highest score is
            // taken regardless.
            if (candidateMatchingActivateable.Count > 0) 
            {
                chosen = candidateMatchingActivateable.First().Result;
            }
            else
            {
                // Eval best for the rest
                chosen = candidateResults
                    .OrderByDescending(t => t.Result.Score)
                    .First().Result;
            }

            // The resolve node takes on the chosen subroutine's score, ETR and applicability
            // unchanged, so it reads like that subroutine to the parent.
            return new EvalResult
            {
                Node = node,
                Score = chosen.Score,
                Etr = chosen.Etr,
                CanApply = chosen.CanApply,
                Children = { chosen }
            };

            // Ranks Definite above Uncertain above None; Undefined ranks lowest.
            int EtrRank(EtrCertainty e)
            {
                switch (e)
                {
                    case EtrCertainty.Definite: return 3;
                    case EtrCertainty.Uncertain: return 2;
                    case EtrCertainty.None: return 1;
                    default: return 0;
                }
            }

            // Ranks predicted True above Unknown above False.
            int ApplyRank(ConditionResult cr)
            {
                switch (cr)
                {
                    case ConditionResult.True: return 3;
                    case ConditionResult.Unknown: return 2;
                    case ConditionResult.False: return 1;
                    default: return 0;
                }
            }
        }

        /// <summary>
        /// Definite wins over Uncertain, which wins over None; Undefined entries count as None.
        /// Example: [None, Undefined, Uncertain] gives Uncertain, and an empty list gives None.
        /// </summary>
        private static EtrCertainty AggregateEtr(IEnumerable<EtrCertainty> list)
        {
            bool anyDef = list.Contains(EtrCertainty.Definite);
            bool anyUnc = list.Contains(EtrCertainty.Uncertain);
            return anyDef ? EtrCertainty.Definite : (anyUnc ? EtrCertainty.Uncertain : EtrCertainty.None);
        }

        /// <summary>
        /// Builds an indented text dump of a result tree, two spaces per depth, showing ETR,
        /// applicability and node text.
        /// </summary>
        private static string PrintTree(EvalResult r, int depth)
        {
            if (r == null) return "[null]";
            var indent = new string(' ', depth * 2);
            var line = $"{indent}- {r.Node?.Type ?? "?"} | ETR={r.Etr} | CanApply={r.CanApply} | Text='{r.Node?.Text}'";
            foreach (var c in r.Children) line += "\n" + PrintTree(c, depth + 1);
            return line;
        }
        /// <summary>
        /// Returns an index into subroutines, or -1 for an empty list or when allowNull permits no
        /// choice.
        /// </summary>
        public static int ChooseBestSubroutineIndex(
            CGameState gameState,
            List<string> subroutines,
            EtrCertainty desiredEtrIntent = EtrCertainty.Undefined,
            bool allowNull = false,
            EvaluationContext parentEvalCtx = null)
        {
            if (subroutines == null || subroutines.Count == 0)
                return -1;

            // A supplied parent context overrides gameState and desiredEtrIntent, as in
            // GetAggregateSubroutineScore.
            var baseCtx = parentEvalCtx ?? new EvaluationContext(gameState, desiredEtrIntent, "root");

            // Evaluate each subroutine
            var evaluated = new List<(int Index, EvalResult Result, string Text)>();
            for (int i = 0; i < subroutines.Count; i++)
            {
                var text = subroutines[i];
                var tree = SubroutineTreeMaker.ParseSubroutine(text);
                // Each index gets its own source id, so identical texts at different positions
                // never block each other.
                var ctxForI = baseCtx.CreateNested($"choose:sub#{i}");
                var res = Evaluate(tree, ctxForI);
                evaluated.Add((i, res, text));
            }

            // filter out bad results or blocked recursion
            var validCandidates = evaluated
                .Where(r => r.Result != null
                            && !r.Result.IsRecursionBlocked
                            && r.Result.Score > int.MinValue / 2)
                .ToList();

            // With allowNull false, index 0 is returned even though no result passed the filter.
            if (validCandidates.Count == 0)
            {
                return allowNull ? -1 : 0; // fallback to first sub
            }

            // Prefer candidate matching desiredEtrIntent:
            // - Score desc
            // - CanApply desc (we prefer predicted True > Unknown > False)
            // - ETR certainty desc (we prefer Definite if available)
            var matchingEtr = validCandidates
                .Where(r => r.Result.Etr == desiredEtrIntent && r.Result.CanApply != ConditionResult.False)
                .OrderByDescending(r => r.Result.Score)
                .ThenByDescending(r => ApplyRank(r.Result.CanApply))
                .ThenByDescending(r => EtrRank(r.Result.Etr))
                .ToList();

            // Example with Definite intent during a run: "end the run" scores 10 and matches,
            // while "do 3 core damage" scores 27 with ETR None and is excluded, so the end-the-run
            // index wins.
            if (matchingEtr.Count > 0)
            {

                return matchingEtr.First().Index;
            }

            // If nothing matched, return null if allowNull is true
            if (allowNull)
                return -1;

            //Otherwise fall back among any valid candidate ---
            var bestOverall = validCandidates
                .OrderByDescending(r => ApplyRank(r.Result.CanApply)) // prefer predicted True
                .ThenByDescending(r => r.Result.Score)
                .ThenByDescending(r => EtrRank(r.Result.Etr)) // small tie-breaker prefer Definite
                .FirstOrDefault();

            // This fallback ranks applicability before score, so a True subroutine scoring 3 beats
            // an Unknown one scoring 10. On a value tuple, FirstOrDefault yields a null Result
            // only for an empty list.
            if (bestOverall.Result == null)
                return -1;

            return bestOverall.Index;

            // Same ranking as the local function in EvalResolve: Definite 3, Uncertain 2, None 1,
            // Undefined 0.
            int EtrRank(EtrCertainty e)
            {
                switch (e)
                {
                    case EtrCertainty.Definite: return 3;
                    case EtrCertainty.Uncertain: return 2;
                    case EtrCertainty.None: return 1;
                    default: return 0;
                }
            }

            // Same ranking as in EvalResolve: True 3, Unknown 2, False 1.
            int ApplyRank(ConditionResult cr)
            {
                switch (cr)
                {
                    case ConditionResult.True: return 3;
                    case ConditionResult.Unknown: return 2;
                    case ConditionResult.False: return 1;
                    default: return 0;
                }
            }
        }
    }
}
