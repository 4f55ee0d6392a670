/*
 * Keeps one CardObject per card instance id, instantiating the prefab on the first request and
 * returning the same object afterwards, with its images taken from the ImageCache. The current
 * view side is stored here, given to each new object and pushed to every cached object when it
 * changes. UpdateIds re-keys cached objects when instance ids change, and CreateCardObjectFromSide
 * builds card-back objects that are kept out of the cache.
 */
using System.Collections.Generic;
using Netrunner.Client;
using Netrunner.Cards;
using Netrunner.Protocol;
using UnityEngine;

public class CardObjectCache
{
    private Dictionary<int, CardObject> mCardObjects = new Dictionary<int, CardObject>();
    private GameObject mCardPrefab;
    private ImageCache mImageCache;
    private PlayerSide mViewSide;
    private UnityEngine.Camera mLayoutCamera;

    public CardObjectCache(GameObject cardPrefab, ImageCache imageCache, UnityEngine.Camera layoutCamera)
    {
        mCardPrefab = cardPrefab;
        mImageCache = imageCache;
        mLayoutCamera = layoutCamera;
    }

    /// <summary>
    /// On a miss, a dual-faced card uses its flip images as back and small back in place of the
    /// side's card backs.
    /// </summary>
    public CardObject GetOrCreateCardObject(ClientCardInstance ci)
    {
        if (!mCardObjects.ContainsKey(ci.InstanceId))
        {
            var image = mImageCache.GetCardImage(ci.Info);
            var backImage = mImageCache.GetCardBackForSide(ci.Info.Side);
            var smallImage = mImageCache.GetSmallCardImage(ci.Info);
            var smallBackImage = mImageCache.GetSmallCardBackForSide(ci.Info.Side);
            if (ci.Info.IsDualFaced)
            {
                backImage = mImageCache.GetCardImageFlip(ci.Info);
                smallBackImage = mImageCache.GetSmallCardImageFlip(ci.Info);
            }


            CardObject cardObject = UnityEngine.GameObject.Instantiate(mCardPrefab)
                                                         .GetComponent<CardObject>();
            cardObject.Initialize(ci, image, backImage, smallImage, smallBackImage);
            // Until SetViewSide is first called, mViewSide holds the enum's default value.
            cardObject.SetViewSide(mViewSide);
            mCardObjects[ci.InstanceId] = cardObject;
            return cardObject;
        }

        return mCardObjects[ci.InstanceId];
    }

    public bool TryGetCardObject(int instanceId, out CardObject cardObject)
    {
        return mCardObjects.TryGetValue(instanceId, out cardObject);
    }

    public CardObject GetCardObjectOrNull(int instanceId)
    {
        mCardObjects.TryGetValue(instanceId, out var cardObject);
        return cardObject;
    }

    /// <summary>
    /// Throws KeyNotFoundException when no object exists for the id; TryGetCardObject and
    /// GetCardObjectOrNull handle that case without throwing.
    /// </summary>
    public CardObject GetCardObject(ClientCardInstance cci)
    {
        return mCardObjects[cci.InstanceId];
    }


    public void SetViewSide(PlayerSide newViewSide)
    {
        mViewSide = newViewSide;
        foreach (CardObject co in mCardObjects.Values)
        {
            co.SetViewSide(newViewSide);
        }
    }

    /// <summary>
    /// A live view of the dictionary, so it reflects later additions and re-keying.
    /// </summary>
    public Dictionary<int, CardObject>.ValueCollection GetAllCards()
    {
        return mCardObjects.Values;
    }

    /// <summary>
    /// The object is not cached, so later SetViewSide calls do not reach it.
    /// </summary>
    public CardObject CreateCardObjectFromSide(PlayerSide side)
    {
        CardObject cardObject = GameObject.Instantiate(mCardPrefab)
                                          .GetComponent<CardObject>();
        cardObject.Initialize(null,
                              mImageCache.GetCardBackForSide(side),
                              mImageCache.GetCardBackForSide(side),
                              mImageCache.GetSmallCardBackForSide(side),
                              mImageCache.GetSmallCardBackForSide(side));
        cardObject.SetViewSide(mViewSide);
        return cardObject;
    }

    /// <summary>
    /// An old id missing from the cache is skipped. A new id must not already be a key when its
    /// entry moves, or Add throws ArgumentException; swapping ids 5 and 7 in one call throws on the
    /// first move.
    /// </summary>
    public void UpdateIds(Dictionary<int, int> idChanges)
    {
        foreach(var change in idChanges)
        {
            if(mCardObjects.TryGetValue(change.Key, out var cardObject))
            {
                mCardObjects.Remove(change.Key);
                mCardObjects.Add(change.Value, cardObject);
            }
        }
    }
};
