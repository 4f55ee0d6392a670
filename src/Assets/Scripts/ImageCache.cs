/*
 * Loads card textures from Resources into large and small dictionaries keyed by card id string,
 * plus card backs and a dev card image. LoadImagesForCards must run before the getters, adds
 * "_flip" entries for dual-faced cards and logs the load time.
 */
using UnityEngine;
using System.Diagnostics;
using System.Collections.Generic;

public class ImageCache
{
	public Texture2D CorpBack { get; private set;}
	public Texture2D CorpBackSmall { get; private set;}
	public Texture2D RunnerBack { get; private set;}

	private Dictionary<string, Texture2D> mLargeImages = new Dictionary<string, Texture2D>();
	private Dictionary<string, Texture2D> mSmallImages = new Dictionary<string, Texture2D>();

	private Texture2D mDevCardImage;

	public void LoadImagesForCards(IReadOnlyList<CardInfo> cards)
	{
		Stopwatch timer = new Stopwatch();
		timer.Start();

		foreach (CardInfo card in cards)
		{
			// Dictionary.Add throws on a repeated id, so each card must appear once and the load
			// must run once per cache.
			mLargeImages.Add(card.IdString, Resources.Load<Texture2D>("Images/" + card.IdString));
			mSmallImages.Add(card.IdString, Resources.Load<Texture2D>("SmallImages/" + card.IdString));
			if (card.IsDualFaced)
			{
				mLargeImages.Add(card.IdString + "_flip", Resources.Load<Texture2D>("Images/" + card.IdString + "_flip"));
				mSmallImages.Add(card.IdString + "_flip", Resources.Load<Texture2D>("SmallImages/" + card.IdString + "_flip"));
			}
		}

		CorpBack = Resources.Load<Texture2D>("CorpBack");
		CorpBackSmall = Resources.Load<Texture2D>("CorpBackSmall");
		RunnerBack = Resources.Load<Texture2D>("RunnerBack");

		mDevCardImage = Resources.Load<Texture2D>("DevCard");

		timer.Stop();

		UnityEngine.Debug.Log("Loaded images for " + cards.Count + " supported cards in " + timer.ElapsedMilliseconds + "ms");
	}

	public Texture2D GetCardBackForSide(PlayerSide side)
	{
		// Any side other than Runner gets the corp back.
		switch(side)
		{
		case PlayerSide.Runner:
			return RunnerBack;
		default:
			return CorpBack;
		}
	}

	public Texture2D GetSmallCardBackForSide(PlayerSide side)
	{
		switch(side)
		{
		// Runner has no separate small back, so the large one is reused.
		case PlayerSide.Runner:
			return RunnerBack;
		default:
			return CorpBackSmall;
		}
	}

	public Texture2D GetCardImageOrNull(CardInfo info)
	{
		// This is the only lookup that returns null for a missing id; the other getters throw.
		return mLargeImages.GetValueOrDefault(info.IdString);
	}

	public Texture2D GetCardImage(CardInfo info)
	{
		return mLargeImages[info.IdString];
	}

	public Texture2D GetSmallCardImage(CardInfo info)
	{
		if(info.ID >= 420000)
		{
			//Dev card, no image available
			return mDevCardImage;
		}
		return mSmallImages[info.IdString];
	}

	public Texture2D GetCardImageFlip(CardInfo info)
	{
		return mLargeImages[info.IdString + "_flip"];
	}

	public Texture2D GetSmallCardImageFlip(CardInfo info)
	{
		return mSmallImages[info.IdString + "_flip"];
	}
}
