using System;
using System.Collections;
using System.Collections.Generic;
using Netrunner.Engine;

public class GraphProcessor {
    public HashSet<object> AlertIfFound;
    
    public bool GenerateGraph = true;
    GameGraph Graph;
    
    /***
     * Applies memory scanning on this object, and all objects it refers to (possibly indirectly).
     * Call the method for all stateful objects in the game to get the entire game memory at a given point.
     * Returns the set of the game heap.
     */
    public HashSet<object> Scan(object root) {
        if (GenerateGraph) {
            Graph = new GameGraph();
            Graph.AddRoot(root, "Root");
        }
        Traverse(root, "Root", 0, default);
        var result = InProgress;
        InProgress = new HashSet<object>();
        return result;
    }

    HashSet<object> InProgress = new HashSet<object>();

    void Traverse(object obj, string name, int indent, object src) {
        indent++;

        if (obj == null)
            return;

        var inProgress = InProgress.Contains(obj);

        if (AlertIfFound != null) {
            if (AlertIfFound.Contains(obj)) {
                Console.WriteLine(obj);
            }
        }
        
        var type = obj.GetType();
        if (!inProgress) {
            // We don't need to scan inert data
            if (type.IsValueType)
                return;
            if (type == typeof(string))
                return;
            if (type == typeof(CardDatabase))
                return;

            // NOTE: AbilityInvocationData contains indirect references to invocations via flowChart.
            // These are clearly noise for the scanning purposes, since the information should be redundant
            // in other references. If you need to scan further for some purpose you can modify/remove this code.
            if (type == typeof(Ability))
                return;
            if (type == typeof(CardInfo))
                return;
            if (type == typeof(CardRules))
                return;
            
            // NOTE: If you start garbage-collecting instructions you need to comment these out too.
            if (type == typeof(InstructionDefinition))
                return;
            if (type == typeof(NestedCost))
                return;
            if (type == typeof(SearchEffect.SearchParams))
                return;

            // NOTE: Anything that derives from CardRules is never GC'd because it must be reachable through
            // the Database base object.  There's no point scanning these objects.
            if (type.IsSubclassOf(typeof(CardRules)))
                return;
            if (type.IsSubclassOf(typeof(Netrunner.Protocol.DecisionRequest)))
                return;

            // Delegates are not scanned.
            // There are reciprocal delegate refs and RulesStateMachines / CardRules, etc.
            // Delegates same as anonymous functions present a unique challenge for GC, because their context
            // needs to reference objects to create the closure.
            // If we do not track these references, we end up preventing garbage collection.
            if (IsInstanceOfGenericType(type, typeof(Action<>)))
                return;
            if (IsInstanceOfGenericType(type, typeof(Action<,>)))
                return;
            if (IsInstanceOfGenericType(type, typeof(Func<>)))
                return;
            if (IsInstanceOfGenericType(type, typeof(Func<,>)))
                return;
            
            if (type == typeof(GameSession))
                return;
            
            InProgress.Add(obj);
        }

        if (GenerateGraph && src != null) {
            Graph.AddEdge(src, obj, name);
        }
        
        if (inProgress)
            return;
        
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
            foreach (var entry in (IEnumerable)obj)
                Traverse(entry, name + " item", indent, obj);
        } else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(HashSet<>)) {
            // Sets are not scanned.
        } else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
            // Dictionaries are not scanned.
        } else {
            if (type == typeof(Random)) {
                // Random number generators are not scanned.
            } else {
                IEnumerable<System.Reflection.FieldInfo> fieldInfos;
                if (type.BaseType != typeof(object)) {
                    var combinedFields = new List<System.Reflection.FieldInfo>();
                    for (var t = type; t != typeof(object); t = t.BaseType) {
                        var fields = t.GetFields(
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.Public
                        );
                        combinedFields.AddRange(fields);
                    }
                    fieldInfos = combinedFields;
                } else {
                    fieldInfos = obj.GetType().GetFields(
                        System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.NonPublic |
                        System.Reflection.BindingFlags.Public
                    );
                }
                foreach (var fieldInfo in fieldInfos) {
                    var referentField = fieldInfo.GetValue(obj);
                    Traverse(referentField, fieldInfo.Name, indent, obj);
                }
            }
        }
    }
    
    static bool IsInstanceOfGenericType(
        Type type,
        Type genericType) 
    {
        while (type != null) {
            if (type.IsGenericType &&
                type.GetGenericTypeDefinition() == genericType)
            {
                return true;
            }
            type = type.BaseType;
        }
        
        return false;
    }
}
