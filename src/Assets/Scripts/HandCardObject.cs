/*
 * A hand card moved by a small state machine. InHand eases toward a zoomed pose while hovered.
 * Borrowed shrinks toward half scale, then deactivates. TileToCard grows back from half scale and
 * hands over to Returning, which eases from the captured transform to the home pose and then
 * re-enters InHand. Movement only advances through ManualUpdate with a delta time passed in, while
 * Unity's Update only refreshes the override cost badge.
 */
using UnityEngine;
using TMPro;

public class HandCardObject : MonoBehaviour
{
	[SerializeField] private GameObject mActionHighlight;
	[SerializeField] private GameObject mTargetHighlight;
	[SerializeField] private GameObject mSelectedFrame;
	[SerializeField] private GameObject mVisibleToOtherPlayerIcon;
	[SerializeField] private GameObject mOverrideCostFrame;
	[SerializeField] private TextMeshPro mOverrideCostText;

	public Quaternion HomeRotation;
	public Vector3 HomePosition;
	public float HomeScale;

	public Vector3 ZoomedPosition;
	public Quaternion ZoomedRotation;
	public float ZoomedScale;

	public Netrunner.Client.ClientCardInstance CardInstance;
	public bool Draggable;
	public bool IsOwnPlayerSide;

	public float HoverTime;
	public float CrossFadeTime;

	public Vector3 ReturnStartPos;
	public Quaternion ReturnStartRot;
	public float ReturnStartScale;
	public float ReturnTime;

	public float BorrowStartScale;

	public float StartingCircleAngle;
	public float CircleAngle;

	public float TileToCardInterpolationTime;
	public float CardToTileInterpolationTime;
	public float ReturnInterpolationTime;

	public bool Hovered;

	public HandCardState State { get; private set; } = HandCardState.InHand;

	/// <summary>
	/// Reactivates an object hidden by a finished borrow and starts growing it; ManualUpdate then
	/// calls StartReturn when the grow ends.
	/// </summary>
	public void StartTileCrossfadeAndReturn()
	{
		gameObject.SetActive(true);
		State = HandCardState.TileToCard;
		CrossFadeTime = 0;
	}

	/// <summary>
	/// The current transform becomes the start of the return lerp; scale is read from x alone.
	/// </summary>
	public void StartReturn()
	{
		State = HandCardState.Returning;
		ReturnStartPos = transform.position;
		ReturnStartRot = transform.rotation;
		ReturnStartScale = transform.localScale.x;
		ReturnTime = 0;
	}

	/// <summary>
	/// Shrinking starts from HomeScale, not from the current scale.
	/// </summary>
	public void StartBorrow()
	{
		State = HandCardState.Borrowed;
		CrossFadeTime = 0;
		BorrowStartScale = HomeScale;
	}

	public void Update()
	{
		// The badge shows only on the owner's side, and only when the current credit cost differs
		// from the printed cost.
		if(IsOwnPlayerSide && CardInstance != null && CardInstance.Info.Cost != CardInstance.CreditCost)
		{
			mOverrideCostFrame.SetActive(true);
			mOverrideCostText.text = CardInstance.CreditCost.ToString();
		}
		else
		{
			mOverrideCostFrame.SetActive(false);
		}
	}

	public void ManualUpdate(float deltaTime)
	{
		if (State == HandCardState.InHand)
		{
			// Hover time climbs while hovered and falls otherwise within 0..0.25 s. Example: 0.125
			// s gives t 0.5 before EaseOutCubic.
			HoverTime += deltaTime * (Hovered ? 1 : -1);
			HoverTime = Mathf.Clamp(HoverTime, 0, 0.25f);
			float t = HoverTime / 0.25f;
			t = Mathf.Clamp01(t);
			
			t = Interpolation.EaseOutCubic(t);

			transform.position = Vector3.Lerp(HomePosition, ZoomedPosition, t);
			transform.rotation = Quaternion.Lerp(HomeRotation, ZoomedRotation, t);
			transform.localScale = Vector3.one * Mathf.Lerp(HomeScale, ZoomedScale, t);
		}
		else if (State == HandCardState.Borrowed)
		{
			CrossFadeTime += deltaTime;
			float t = CrossFadeTime / CardToTileInterpolationTime;
			t = Mathf.Clamp01(t);
			t = Interpolation.EaseOutCubic(t);
			transform.localScale = Vector3.one * Mathf.Lerp(BorrowStartScale, 0.5f, t);
			// Past the duration the object is hidden; StartTileCrossfadeAndReturn reactivates it.
			if(CrossFadeTime > CardToTileInterpolationTime)
			{
				gameObject.SetActive(false);
			}
		}
		else if(State == HandCardState.TileToCard)
		{
			CrossFadeTime += deltaTime;
			// Switches to Returning once the grow time is reached; the scale step below still runs
			// this frame.
			if(CrossFadeTime >= TileToCardInterpolationTime)
			{
				StartReturn();
			}
			float t = CrossFadeTime / TileToCardInterpolationTime;
			t = Mathf.Clamp01(t);
			t = Interpolation.EaseOutCubic(t);
			transform.localScale = Vector3.one * Mathf.Lerp(0.5f, HomeScale, t);

		}
		else if (State == HandCardState.Returning)
		{
			ReturnTime += deltaTime;
			float t = ReturnTime / ReturnInterpolationTime;
			// The unclamped t is kept for the end test, while t2 is clamped and eased.
			float t2 = Interpolation.EaseOutCubic(Mathf.Clamp01(t));

			transform.position = Vector3.Lerp(ReturnStartPos, HomePosition, t2);
			transform.rotation = Quaternion.Lerp(ReturnStartRot, HomeRotation, t2);
			transform.localScale = Vector3.one * Mathf.Lerp(ReturnStartScale, HomeScale, t2);

			if(t >= 1)
			{
				State = HandCardState.InHand;
				// Resetting HoverTime starts the card unzoomed even if it is still hovered.
				HoverTime = 0;
			}
		}
	}

	public void SetIsSelected(bool selected)
	{
		mSelectedFrame.SetActive(selected);
	}

	public void EnableActionHighlight(bool enable)
	{
		mActionHighlight.SetActive(enable);
	}

	public void EnableTargetHighlight(bool enable)
	{
		mTargetHighlight.SetActive(enable);
	}

	public void EnableVisibleToOtherPlayerIcon(bool enable)
	{
		mVisibleToOtherPlayerIcon.SetActive(enable);
	}
}
