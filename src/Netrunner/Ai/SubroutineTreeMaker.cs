/*
 * Parses a subroutine's text into a tree of SubroutineTreeNode objects and prints it back as
 * indented text. ParseSubroutine strips quotes and hands the text to HandleSequence, which splits
 * it into sentences. Each sentence goes to HandleConditionalsAndChoices, which tries leading "if",
 * trailing "if", "unless" and "or" forms in turn. Text that matches none of them becomes an ACTION
 * leaf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Netrunner.Ai {
    public class SubroutineTreeNode {
        public string Type { get; set; }
        public string Text { get; set; }
        public override string ToString() => $"[{Type}] {Text}";
        public List<SubroutineTreeNode> Children { get; set; } = new List<SubroutineTreeNode>();
    }

    public static class SubroutineTreeMaker {
        /// <summary>
        /// Matches a period followed by whitespace, so a final period with nothing after it does
        /// not cause a split.
        /// </summary>
        private static readonly Regex SequenceSplitRegex = new Regex(@"\.\s", RegexOptions.Compiled);

        public static SubroutineTreeNode ParseSubroutine(string rawInput) {
            string input = rawInput.Trim().Trim('"');
            return HandleSequence(input);
        }

        private static SubroutineTreeNode HandleSequence(string input) {
            var parts = SequenceSplitRegex.Split(input)
                .Select(s => s.Trim())
                .Select(s => s.EndsWith(".") ? s.TrimEnd('.') : s)
                .Where(s => !string.IsNullOrEmpty(s)).ToList();

            // With one part or none, the whole untrimmed input is passed on rather than parts[0].
            if (parts.Count <= 1) {
                return HandleConditionalsAndChoices(input);
            }

            // Example: "End the run. Gain 1 credit." splits into "End the run" and "Gain 1
            // credit", which become two children.
            var seqNode = new SubroutineTreeNode { Type = "SEQUENCE", Text = "" };
            foreach (var part in parts) {
                seqNode.Children.Add(HandleConditionalsAndChoices(part));
            }
            
            if (seqNode.Children.Count == 1) return seqNode.Children[0];
            return seqNode;
        }

        private static SubroutineTreeNode HandleConditionalsAndChoices(string input) {
            string s = input.Trim().TrimEnd('.');
            string lower = s.ToLowerInvariant();

            // "If <cond> [effect]"
            if (lower.StartsWith("if ")) {
                // Only the first ", " splits, so later commas stay in the effect; both halves come
                // from the lowercased text. Without a comma, parsing falls through to the checks
                // below.
                var splitIf = lower.Substring(3).Split(new[] { ", " }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (splitIf.Length == 2) {
                    return new SubroutineTreeNode {
                        Type = "IF", Text = splitIf[0].Trim(),
                        Children = { CreateActionNode(splitIf[1].Trim()) }
                    };
                }
            }

            // "[effect] if <cond>"
            int ifIndex = lower.IndexOf(" if ");
            // Example: "End the run if the Runner is tagged" gives IF "the Runner is tagged" with
            // ACTION "End the run", keeping the original case.
            if (ifIndex > 0) {
                string effect = s.Substring(0, ifIndex).Trim();
                string cond = s.Substring(ifIndex + " if ".Length).Trim();
                return new SubroutineTreeNode {
                    Type = "IF", Text = cond,
                    Children = { CreateActionNode(effect) }
                };
            }

            int unlessIndex = lower.IndexOf(" unless ");
            if (unlessIndex > 0) {
                string effect = s.Substring(0, unlessIndex).Trim();
                string cond = s.Substring(unlessIndex + " unless ".Length).Trim();
                // Here Text holds the effect, and the single CONDITION child holds the text after
                // "unless".
                return new SubroutineTreeNode {
                    Type = "UNLESS", Text = effect,
                    Children = { CreateConditionNode(cond) }
                };
            }

            // "[A] or [B]"
            var orMatch = Regex.Match(s, @"\s(or)\s", RegexOptions.IgnoreCase);
            // Text containing any of these listed phrases is never split on "or", so the whole
            // text reaches the final ACTION. Otherwise the split happens at the first " or ".
            if (orMatch.Success && !lower.Contains("hq or archives") && !lower.Contains("steal or trash") && !lower.Contains("play or install cost") && !lower.Contains("from hq or archives")) {
                int idx = orMatch.Index;
                string left = s.Substring(0, idx).Trim();
                string right = s.Substring(idx + orMatch.Length).Trim();
                if (left.Length > 0 && right.Length > 0) {
                    return new SubroutineTreeNode {
                        Type = "OR", Text = "",
                        Children = { CreateActionNode(left), CreateActionNode(right) }
                    };
                }
            }

            return CreateActionNode(s);
        }

        private static SubroutineTreeNode CreateActionNode(string text) => new SubroutineTreeNode { Type = "ACTION", Text = text.Trim().TrimEnd('.') };
        private static SubroutineTreeNode CreateConditionNode(string text) => new SubroutineTreeNode { Type = "CONDITION", Text = text.Trim().TrimEnd('.') };

        /// <summary>
        /// A null root gives "Empty Tree".
        /// </summary>
        public static string ToString(SubroutineTreeNode root) {
            if (root == null) return "Empty Tree";
            return BuildString(root, 0);
        }
        private static string BuildString(SubroutineTreeNode node, int depth) {
            if (node == null) return "";
            // Each level indents four more spaces. Nodes print depth-first, parent before
            // children, one line each ending in "\n".
            string indent = new string(' ', depth * 4);
            string res = $"{indent}[{node.Type}] {node.Text}\n";
            foreach (var child in node.Children) res += BuildString(child, depth + 1);
            return res;
        }
    }
}
