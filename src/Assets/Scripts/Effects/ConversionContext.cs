/*
 * Converts a graph of game objects into counterpart objects, keyed by the original instance.
 * Callers register old-to-new pairs with the Add methods. The Get methods return a registered
 * counterpart or, when none exists, ask the original to Convert itself with this context, so
 * Convert implementations can resolve their own references through the same getters. Card
 * instances are handled differently: they live in an array indexed by CardSpecificIndex, which
 * InitCardInstanceConversion must size before any card is added or looked up, and GetCardInstance
 * stores whatever it converts. The list methods and ConvertGenericObject route each element or
 * loosely typed value to the matching getter.
 */
using System;
using Netrunner.Engine;
using System.Collections.Generic;

public class ConversionContext
{
    public CGameState GameState;
    public TimingEngine TimingEngine;
    public GameSession GameSession;
    public CRulesInterface RulesInterface;

    /// <summary>
    /// Each map holds only the pairs registered through its Add method; when a Get method falls
    /// back to Convert, it does not store the result here.
    /// </summary>
    Dictionary<Ability, Ability> mMutableAbilities = new Dictionary<Ability, Ability>();
    Dictionary<AbilityActivation, AbilityActivation> mAbilityActivations = new Dictionary<AbilityActivation, AbilityActivation>();
    Dictionary<StateEffect, StateEffect> mStateEffects = new Dictionary<StateEffect, StateEffect>();
    Dictionary<RulesEffect, RulesEffect> mRulesEffects = new Dictionary<RulesEffect, RulesEffect>();
    Dictionary<AbilityInvocationData, AbilityInvocationData> mAbilityInvocationDatas = new Dictionary<AbilityInvocationData, AbilityInvocationData>();
    Dictionary<RulesStateMachine, RulesStateMachine> mRulesStateMachines = new Dictionary<RulesStateMachine, RulesStateMachine>();
    Dictionary<Server, Server> mServers = new Dictionary<Server, Server>();
    /// <summary>
    /// Indexed by CardSpecificIndex; a null slot means no counterpart has been added or converted
    /// for that index yet.
    /// </summary>
    private CardInstance[] mCardInstances;

    /// <summary>
    /// Must run before AddCardInstance or GetCardInstance. Count must exceed every
    /// CardSpecificIndex used, or indexing throws. Calling it again discards all card mappings.
    /// </summary>
    public void InitCardInstanceConversion(int count) {
        mCardInstances = new CardInstance[count];
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if old is already registered, as in each
    /// dictionary-backed Add method here, so an original can be mapped only once per context.
    /// </summary>
    public void AddMutableAbility(Ability old, Ability @new)
    {
        mMutableAbilities.Add(old, @new);
    }

    public void AddAbilityActivation(AbilityActivation old, AbilityActivation @new)
    {
        mAbilityActivations.Add(old, @new);
    }

    public void AddStateEffect(StateEffect old, StateEffect @new)
    {
        mStateEffects.Add(old, @new);
    }

    public void AddRulesEffect(RulesEffect old, RulesEffect @new)
    {
        mRulesEffects.Add(old, @new);
    }

    public void AddAbilityInvocationData(AbilityInvocationData old, AbilityInvocationData @new)
    {
        mAbilityInvocationDatas.Add(old, @new);
    }

    public void AddRulesStateMachine(RulesStateMachine old, RulesStateMachine @new)
    {
        mRulesStateMachines.Add(old, @new);
    }

    public void AddServer(Server old, Server @new)
    {
        mServers.Add(old, @new);
    }

    /// <summary>
    /// Overwrites any card already stored at the same CardSpecificIndex instead of throwing on a
    /// duplicate.
    /// </summary>
    public void AddCardInstance(CardInstance @new) {
        mCardInstances[@new.CardSpecificIndex] = @new;
    }

    /// <summary>
    /// Abilities without DelayedTriggerCreationData are returned as the same instance, shared
    /// between old and new. Only those that carry it are looked up or converted.
    /// </summary>
    public Ability GetAbility(Ability ability)
    {
        if (ability == null)
            return null;

        if (ability.DelayedTriggerCreationData == null)
            return ability;

        if (!mMutableAbilities.TryGetValue(ability, out var converted))
            converted = ability.Convert(this);
        return converted;
    }

    public AbilityActivation GetAbilityActivation(AbilityActivation abilityActivation)
    {
        if (abilityActivation == null)
            return null;

        if (!mAbilityActivations.TryGetValue(abilityActivation, out var converted))
            converted = abilityActivation.Convert(this);
        return converted;
    }

    /// <summary>
    /// stateEffect must not be null: TryGetValue throws ArgumentNullException on a null key.
    /// </summary>
    public StateEffect GetStateEffect(StateEffect stateEffect)
    {
        if (!mStateEffects.TryGetValue(stateEffect, out var converted))
            converted = stateEffect.Convert(this);
        return converted;
    }

    public RulesEffect GetRulesEffect(RulesEffect rulesEffect)
    {
        if (rulesEffect == null)
            return null;

        if (!mRulesEffects.TryGetValue(rulesEffect, out var converted))
            converted = rulesEffect.Convert(this);
        return converted;
    }

    /// <summary>
    /// abilityInvocationData must not be null, because TryGetValue throws on a null key.
    /// </summary>
    public AbilityInvocationData GetAbilityInvocationData(AbilityInvocationData abilityInvocationData)
    {
        if (!mAbilityInvocationDatas.TryGetValue(abilityInvocationData, out var converted))
            converted = abilityInvocationData.Convert(this);
        return converted;
    }

    /// <summary>
    /// The cast needs the registered or converted object to be a T; otherwise it throws
    /// InvalidCastException.
    /// </summary>
    public T GetRulesStateMachine<T>(T original) where T : RulesStateMachine
    {
        if (original == null)
            return null;

        if (!mRulesStateMachines.TryGetValue(original, out var converted))
            converted = original.Convert(this);
        return (T)converted;
    }

    public T GetServer<T>(T original) where T : Server
    {
        if (original == null)
            return null;

        if (!mServers.TryGetValue(original, out var converted))
            converted = original.Convert(this);
        return (T)converted;
    }

    public CardInstance GetCardInstance(CardInstance cardInstance)
    {
        if (cardInstance == null)
            return null;

        // Example: once the card with CardSpecificIndex 3 is converted, it stays in slot 3, so
        // later calls for that index return the same object without calling Convert again.
        var card = mCardInstances[cardInstance.CardSpecificIndex];
        if (card == null) {
            card = cardInstance.Convert(this);
            mCardInstances[cardInstance.CardSpecificIndex] = card;
        }
        return card;
    }
    
    /// <summary>
    /// Keeps order and count, and null entries map to null. A null list throws on Count, unlike
    /// GetStateEffectList and GetCardInstanceList, which return null.
    /// </summary>
    public List<Ability> GetAbilityList(List<Ability> aaList)
    {
        List<Ability> converted = new List<Ability>(aaList.Count);
        foreach (var a in aaList)
            converted.Add(GetAbility(a));
        return converted;
    }

    public List<AbilityActivation> GetAbilityActivationList(List<AbilityActivation> aaList)
    {
        List<AbilityActivation> converted = new List<AbilityActivation>(aaList.Count);
        foreach (var a in aaList)
            converted.Add(GetAbilityActivation(a));
        return converted;
    }

    public List<StateEffect> GetStateEffectList(List<StateEffect> seList)
    {
        if (seList == null)
            return null;

        List<StateEffect> converted = new List<StateEffect>(seList.Count);
        foreach (var se in seList)
            converted.Add(GetStateEffect(se));
        return converted;
    }

    public List<RulesEffect> GetRulesEffectList(List<RulesEffect> effectList)
    {
        List<RulesEffect> converted = new List<RulesEffect>(effectList.Count);
        foreach (var effect in effectList)
            converted.Add(GetRulesEffect(effect));
        return converted;
    }

    /// <summary>
    /// A null entry throws, because GetAbilityInvocationData has no null check.
    /// </summary>
    public List<AbilityInvocationData> GetAbilityInvocationDataList(List<AbilityInvocationData> aidList)
    {
        List<AbilityInvocationData> converted = new List<AbilityInvocationData>(aidList.Count);
        foreach (var aid in aidList)
            converted.Add(GetAbilityInvocationData(aid));
        return converted;
    }

    public List<T> GetServerList<T>(List<T> serverList) where T : Server
    {
        List<T> converted = new List<T>(serverList.Count);
        foreach (var originalServer in serverList)
            converted.Add(GetServer(originalServer));
        return converted;
    }

    public List<CardInstance> GetCardInstanceList(List<CardInstance> ciList)
    {
        if (ciList == null)
            return null;

        List<CardInstance> converted = new List<CardInstance>(ciList.Count);
        foreach (var a in ciList)
            converted.Add(GetCardInstance(a));
        return converted;
    }
    
    public object ConvertGenericObject(object value)
    {
        // The first matching case wins, and null matches no type pattern, so null comes back
        // unchanged. Values of any other type, including Ability and lists other than
        // List<CardInstance>, are returned as they are.
        switch (value) {
            case CardInstance a:
                return GetCardInstance(a);
            case List<CardInstance> b:
                return GetCardInstanceList(b);
            case Server c:
                return GetServer(c);
            case AbilityInvocationData d:
                return GetAbilityInvocationData(d);
            case AbilityActivation e:
                return GetAbilityActivation(e);
            case StateEffect g:
                return GetStateEffect(g);
            case RulesEffect i:
                return GetRulesEffect(i);
            case RulesStateMachine k:
                return GetRulesStateMachine(k);
        }

        return value;
    }
}
