/*
 * Holds one node of a game-tree search, recording the decision response that led to it, the player
 * who made it, a game session, and links to its parent and children. Building a node walks every
 * ancestor to raise its descendant count, and copies depth, a dotted id address, the success flag
 * and the searching player down from the parent. A node can be marked as a leaf with a reason,
 * including a transposition of an earlier node. Child values can be scored against reference
 * values by summed squared difference.
 */
namespace Netrunner.Ai {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Netrunner.Cards;
    using Netrunner.Engine;
    using Netrunner.Protocol;
    using UnityEngine;
    using UnityEngine.UI;

    public class BFSNode {
        /// <summary>
        /// Starts at negative infinity, so a node not yet scored compares below any finite value.
        /// </summary>
        public double Value = Double.NegativeInfinity;
        public int TotalDescendants = 0;
        
        public BFSNode Parent;
        public List<BFSNode> Children;

        public DecisionResponse Response;
        public PlayerSide DecidingPlayer;
        readonly PlayerSide SearchingPlayer;
        public GameSession Session;
        
        public int Id;
        public int Depth;
        public string Address;
        public bool Succeeded = false;
        
        public enum NodeLeafReason {
            None,
            Terminal,
            Childless,
            DepthLimit,
            Unexpanded,
            Transposition
        }
        public NodeLeafReason LeafReason = NodeLeafReason.None;

        /// <summary>
        /// Transposition support. If this node's game state matches a node that was
        /// already visited elsewhere in the tree, TranspositionOf points to the original.
        /// </summary>
        public BFSNode TranspositionOf = null;

        public List<BFSNode> TranspositionDuplicates = null;

        public static string GetLeafReasonTag(NodeLeafReason reason) {
            switch (reason) {
                case NodeLeafReason.Terminal: return "TERMINAL";
                case NodeLeafReason.Childless: return "CHILDLESS";
                case NodeLeafReason.DepthLimit: return "DEPTH_LIMIT";
                case NodeLeafReason.Unexpanded: return "UNEXPANDED";
                case NodeLeafReason.Transposition: return "TRANSPOSITION";
                default: return "";
            }
        }

        
        /// <summary>
        /// Does not add itself to the parent's Children list.
        /// </summary>
        public BFSNode(int idIterator, GameSession gameSession, DecisionResponse response, PlayerSide decidingPlayer, BFSNode parent) {
            Value = Double.NegativeInfinity;
            TotalDescendants = 0;
            Parent = parent;
            BFSNode currentParent = parent;
            // Each ancestor up to the root gains one, so the root's count equals every node built
            // under it, at a cost proportional to depth.
            while (currentParent != null) {
                currentParent.TotalDescendants += 1;
                currentParent = currentParent.Parent;
            }
            Children = new List<BFSNode>();
            Response = response;
            DecidingPlayer = decidingPlayer;
            // Fixed at the root and copied down, so every node in one tree shares the same
            // searching player.
            SearchingPlayer = Parent == null ? DecidingPlayer : Parent.SearchingPlayer;
            Session = gameSession;
            Id = idIterator;
            Depth = Parent == null ? 0 : Parent.Depth+1;
            if (Parent == null) {
                Address = "";
                Succeeded = false;
            } else {
                // Example: root address is "", child id 3 gets ".3", and its child id 7 gets
                // ".3.7".
                Address = Parent.Address + "."+Id.ToString();
                // Once a node is marked succeeded, descendants created afterwards start marked
                // too.
                Succeeded = Parent.Succeeded;
            }
        }

        public override string ToString() {
            string SucceededText = Succeeded ? "!" : "";
            // A space separates "!" from the tag only when both appear, giving "! TERMINAL".
            string LeafReasonText = LeafReason != NodeLeafReason.None ? (SucceededText.Length > 0 ? " " : "") + GetLeafReasonTag(LeafReason) : "";
            if (LeafReason == NodeLeafReason.Transposition && TranspositionOf != null) {
                LeafReasonText += $"(={TranspositionOf.Id})";
            }
            if (Parent == null) {
                return "Root";
            } else {
                // The response is formatted against the parent's session, not this node's own.
                return $"[{Id} {BreadthFirstSearch.GetResponseAsString(Response, Parent.Session, DecidingPlayer)} {Value:F4} {SucceededText}{LeafReasonText}] ";
                
            }
        }

        /// <summary>
        /// Sums squared differences by index; children valued 0.5 and 1.0 against 0 and 0 give 0.25
        /// + 1 = 1.25.
        /// </summary>
        public double GetChildrenSquareDeviationFrom(List<double> values) {
            if (values.Count != Children.Count) {
                throw new Exception("Deviation calculation requires equal length arrays");
            }
            double deviation = 0;
            for (int i = 0 ; i < Children.Count; i++) {
                deviation += (Children[i].Value - values[i]) * (Children[i].Value - values[i]);
            }
            return deviation;
        }
 
    }
}
