/*
 * Registers hint methods of CardStrategyHints by reflection. AddAttributedHints scans every
 * instance method, public or not, for CardStrategyHintAttribute. It keeps attributes whose side
 * matches this instance's player side or is Both, and whose title the card database resolves, then
 * hands each to AddAttributedHint. That method checks the single parameter type and the return
 * type, and binds the method as a delegate on this instance into the matching hint setter. A
 * method with several attributes is registered once for each card title.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        private void AddAttributedHints()
        {
            // Any side other than Corporation or Runner maps to Both, so in that case only
            // attributes tagged Both pass the filter below.
            var playerAffected = mPlayerSide == PlayerSide.Corporation ? For.Corporation : mPlayerSide == PlayerSide.Runner ? For.Runner : For.Both;
            foreach (var method in typeof(CardStrategyHints).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (var attribute in method.GetCustomAttributes<CardStrategyHintAttribute>())
                {
                    // Titles for which GetCardInfoFromName returns null are skipped, so hints are
                    // only built for cards the database knows.
                    if ((attribute.PlayerAffected == For.Both || attribute.PlayerAffected == playerAffected)
                        && mCardDatabase.GetCardInfoFromName(attribute.CardTitle) != null)
                    {
                        // AddCardStrategyHint is called for each passing attribute, before the
                        // signature check, even when the method's signature later matches no
                        // branch.
                        AddAttributedHint(AddCardStrategyHint(attribute.CardTitle), method);
                    }
                }
            }
        }

        private void AddAttributedHint(CardStrategyHint hint, MethodInfo method)
        {
            var parameters = method.GetParameters();
            // Only single-parameter methods can be bound; any other method is ignored without
            // error.
            if (parameters.Length != 1)
            {
                return;
            }
            var dataType = parameters[0].ParameterType;
            var returnType = method.ReturnType;
            // Branches are keyed on both the parameter type and the return type. The same data
            // type can reach different setters, e.g. CardChoiceForAbilityHintData goes to
            // ChooseCard when it returns one CardInstance and to ChooseCards when it returns a
            // List. A signature that matches no pair binds nothing.
            if (dataType == typeof(SimpleChoiceForAbilityHintData) && returnType == typeof(int))
            {
                // CreateDelegate binds to this instance, so each hint calls back into this
                // CardStrategyHints object and reads its fields, such as the player side and
                // caches.
                hint.ChooseSimple(method.CreateDelegate<Func<SimpleChoiceForAbilityHintData, int>>(this));
            }
            else if (dataType == typeof(CardChoiceForAbilityHintData) && returnType == typeof(CardInstance))
            {
                hint.ChooseCard(method.CreateDelegate<Func<CardChoiceForAbilityHintData, CardInstance>>(this));
            }
            else if (dataType == typeof(CardChoiceForAbilityHintData) && returnType == typeof(List<CardInstance>))
            {
                hint.ChooseCards(method.CreateDelegate<Func<CardChoiceForAbilityHintData, List<CardInstance>>>(this));
            }
            else if (dataType == typeof(IcebreakerIceHintData) && returnType == typeof(bool))
            {
                hint.IsCompatibleBreakerIf(method.CreateDelegate<Func<IcebreakerIceHintData, bool>>(this));
            }
            else if (dataType == typeof(CardSpecificAvailableActionsHintData) && returnType == typeof(PlayerActionType))
            {
                hint.SelectTriggerOrPassPriority(method.CreateDelegate<Func<CardSpecificAvailableActionsHintData, PlayerActionType>>(this));
            }
            else if (dataType == typeof(AvailableActionsHintData) && returnType == typeof(AvailableActionModel))
            {
                hint.ChooseResolutionTimeAction(method.CreateDelegate<Func<AvailableActionsHintData, AvailableActionModel>>(this));
            }
            else if (dataType == typeof(BreakSubroutinesHintData) && returnType == typeof(List<int>))
            {
                hint.PrioritiseSubsToBreak(method.CreateDelegate<Func<BreakSubroutinesHintData, List<int>>>(this));
            }
            else if (dataType == typeof(ActionReplacementHintData) && returnType == typeof(bool))
            {
                hint.IsBetterActionInsteadIf(method.CreateDelegate<Func<ActionReplacementHintData, bool>>(this));
            }
            else if (dataType == typeof(CardSpecificServerHintData) && returnType == typeof(double))
            {
                hint.ProvidesDefence(method.CreateDelegate<Func<CardSpecificServerHintData, double>>(this));
            }
            else if (dataType == typeof(CardSpecificServerHintData) && returnType == typeof(int))
            {
                // An int-returning defence method is wrapped in a lambda so that its result widens
                // to double and feeds the same ProvidesDefence setter as the double form.
                var valueFunc = method.CreateDelegate<Func<CardSpecificServerHintData, int>>(this);
                hint.ProvidesDefence(data => valueFunc(data));
            }
        }
    }
}
