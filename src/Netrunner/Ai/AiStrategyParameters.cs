/*
 * Scales and reads the public instance fields of a derived class by reflection, so a parameter
 * subclass gets both features without naming its fields. RandomizeParameters multiplies each
 * double or int field by its own random factor, and GetDictionary copies each public field's value
 * under its name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Netrunner.Ai {
    public class AiStrategyParameters {
        public void RandomizeParameters(double minFactor = 0.8, double maxFactor = 1.2, int? seed = null)
        {
            Random random = seed.HasValue ? new Random(seed.Value) : new Random();
            FieldInfo[] fields = GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (var field in fields) {
                // A factor is drawn for every field, even one left unchanged, and lies in
                // [minFactor, maxFactor); with the defaults, a draw of 0.5 gives 0.5 * 0.4 + 0.8 =
                // 1.0.
                double randomFactor = ((random.NextDouble() * (maxFactor - minFactor)) + minFactor);
                if (field.FieldType == typeof(double)) {
                    double currentValue = (double)field.GetValue(this);
                    field.SetValue(this, currentValue * randomFactor);
                }
                if (field.FieldType == typeof(int)) {
                    int currentValue = (int)field.GetValue(this);
                    // Ints are rounded to the nearest whole number, e.g. 12 * 1.1 = 13.2 becomes
                    // 13.
                    int value = (int)Math.Round(currentValue * randomFactor);
                    field.SetValue(this, value);
                }
            }
        }

        public Dictionary<string, object> GetDictionary()
        {
            var dictionary = new Dictionary<string, object>();
            FieldInfo[] fields = GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (var field in fields) {
                dictionary.Add(field.Name, field.GetValue(this));
            }
            return dictionary;
        }
    }
}
