/*
 * Records a directed graph of objects and the named references between them, then renders it as a
 * GraphViz DOT string. AddRoot must be called once first, because AddEdge looks up its source in
 * NodeMap. AddEdge creates a node for any unseen destination, so each edge's source must be the
 * root or an earlier destination. AddEdge fills NodeMap, EdgeList and the per-node edge lists
 * together, and GetGraphVizString reads them.
 */
using System;
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Netrunner.Engine;

public class GameGraph {
    public Node Root;
    /// <summary>
    /// Keyed by the object itself, so lookup follows the key type's Equals and GetHashCode, and two
    /// equal objects share one node.
    /// </summary>
    public Dictionary<object, Node> NodeMap = new Dictionary<object, Node>();
    public List<Edge> EdgeList = new List<Edge>();

    public class Edge 
    {
        public string Name;
        public Node SrcNode;
        public Node DstNode;

        public override string ToString()
        {
            return Name;
        }
    }

    public class Node
    {
        public int Id;
        public object Object;
        public string Name;
        public List<Edge> Edges = new List<Edge>();
        public List<Edge> IncomingEdges = new List<Edge>();
    }

    public void AddRoot(object obj, string name) {
        // A second root is refused with an exception, and the root keeps Id 0 by default.
        if (Root != null)
            throw new Exception();
        
        Root = new Node {
            Name = name,
            Object = obj,
        };
        NodeMap.Add(obj, Root);
    }

    public void AddEdge(object srcObj, object dstObj, string dstName) {
        if (srcObj == null)
            return;
        
        // Throws if srcObj has no node yet, while a null source is ignored above instead.
        var srcNode = NodeMap[srcObj];
            
        if (NodeMap.TryGetValue(dstObj, out var dstNode)) {
            var edge = new Edge {
                Name = dstName,
                SrcNode = srcNode,
                DstNode = dstNode,
            };
            EdgeList.Add(edge);
            srcNode.Edges.Add(edge);
            dstNode.IncomingEdges.Add(edge);
        } else {
            // Ids come from the map size before insertion: with only the root present the first
            // new node gets 1, and the next gets 2.
            var node = new Node {
                Id = NodeMap.Count,
                Object = dstObj,
                Name = dstObj.ToString()
                    .Replace("Netrunner.Engine.", "")
                    .Replace("Netrunner.Protocol.", ""),
            };
            NodeMap.Add(dstObj, node);
            var edge = new Edge {
                Name = dstName,
                SrcNode = srcNode,
                DstNode = node,
            };
            EdgeList.Add(edge);
            srcNode.Edges.Add(edge);
            node.IncomingEdges.Add(edge);
        }
    }

    public string GetGraphVizString() {
        var sb = new StringBuilder();
        sb.Append("digraph G {");

        var hiddenNodes = new HashSet<Node>();
        
        foreach (var node in NodeMap.Values) {
            switch (node.Object) {
                // Empty lists and dictionaries get no node line, and edges pointing at them are
                // dropped below; non-empty ones show only their count.
                case IList { Count: 0 }:
                case IDictionary { Count: 0 }:
                    hiddenNodes.Add(node);
                    break;
                case IList l:
                    sb.Append($"\n{node.Id}[label=\"{"???"}[{l.Count}]\"]");
                    break;
                case IDictionary l:
                    sb.Append($"\n{node.Id}[label=\"{"???"}[{l.Count}]\"]");
                    break;
                default:
                    sb.Append($"\n{node.Id}[label=\"{node.Name}\"]");
                    break;
            }
        }

        foreach (var edge in EdgeList) {
            if (!hiddenNodes.Contains(edge.DstNode))
                sb.Append($"\n{edge.SrcNode.Id} -> {edge.DstNode.Id}");
        }
        
        sb.Append("\n}");
        return sb.ToString();
    }
}
