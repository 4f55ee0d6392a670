/*
 * Checks by reflection that each concrete, top-level CardRules subclass under the Netrunner.Cards
 * namespaces is named as some card's rules class in the database. It also checks that each can be
 * instantiated as a CardInstance against a fresh match's timing engine and state. All failures are
 * gathered before asserting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Xunit;

namespace Netrunner.Tests
{
    public class CardBindingTests
    {
        static IEnumerable<Type> CardClasses()
        {
            return typeof(CardRules).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(CardRules)) && !t.IsNested && !t.IsAbstract && t.FullName.StartsWith("Netrunner.Cards"));
        }

        [Fact]
        public void EveryCardClassIsBoundAndInstantiates()
        {
            var driver = new MatchDriver(1);
            // ToDictionary throws if two cards name the same rules class, so that case also fails
            // the test here.
            var boundTypes = MatchDriver.Database.GetAllCards().Where(c => c.RulesClass != null).ToDictionary(c => c.RulesClass, c => c);
            var unbound = new List<string>();
            var failed = new List<string>();
            foreach (var type in CardClasses())
            {
                if (!boundTypes.TryGetValue(type, out var info))
                {
                    unbound.Add(type.FullName);
                    continue;
                }
                // Errors are collected rather than rethrown, so one run lists every class whose
                // instantiation throws.
                try
                {
                    new CardInstance(info, driver.Session.TimingEngine, driver.State, driver.State.GetNextId(), driver.State.GetNextCardIndex());
                }
                catch (Exception e)
                {
                    failed.Add(type.FullName + ": " + e.Message);
                }
            }
            Assert.True(unbound.Count == 0, "Not bound to a card: " + string.Join(", ", unbound));
            Assert.True(failed.Count == 0, "OnInstantiate threw: " + string.Join("\n", failed));
        }
    }
}
