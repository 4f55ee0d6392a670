/*
 * A board card view that holds four alternative visual forms (tile, ice, full, full ice) and keeps
 * at most one of them active. Initialize stores the card instance and gives every form its
 * textures. Refresh then picks a form from the inspector override, the full-card setting, the
 * score-pile zones or installed-ice status, and pushes rotations, nameplates, costs, counters and
 * subtype icons into that form. Highlight, access icon and frame calls go to all four forms, not
 * only the active one. FlipRotation and the other public flags reach the forms only when Refresh
 * runs next.
 */
using UnityEngine;
using Netrunner.Client;
using System.Collections.Generic;

public class CardObject : MonoBehaviour
{
	public enum AccessIconType
	{
		None,
		Accessed,
		Unaccessed,
	}

	public enum HighlightType
	{
		Hover,
		Action,
		Target,
		NonSuggestedAction,
	}

	/// <summary>
	/// Refresh indexes an array by this enum's integer value, so None must stay 0 and Tile through
	/// FullIce must keep positions 1 to 4.
	/// </summary>
	public enum CardFormType
	{
		None,
		Tile,
		Ice,
		Full,
		FullIce,
	}

	[SerializeField] private CardForm CardForm_Tile;
	[SerializeField] private CardForm CardForm_Ice;
	[SerializeField] private CardForm CardForm_Full;
	[SerializeField] private CardForm CardForm_FullIce;

	/// <summary>
	/// Any value other than None makes Refresh use that form whatever the zone or settings are.
	/// </summary>
	[SerializeField] private CardFormType mCardFormTypeOverride;

	/// <summary>
	/// Filled in Awake in the order Tile, Ice, Full, FullIce; the broadcast methods loop over it.
	/// </summary>
	private List<CardForm> Forms;
	/// <summary>
	/// Null until the first Refresh, so collider and rect helpers need Refresh to have run.
	/// </summary>
	private CardForm CurrentForm;

	public CardInfo CardInfo;
	public ClientCardInstance CardInstance = null;

	private Texture2D mIceBackImageTexture;

	public bool Browsed; // Temporarily face up in a browse interface.

	public bool Selected;

	/// <summary>
	/// Degrees about the up axis for the front image; the back image gets this plus 180, and values
	/// strictly between 0 and 180 count as facing away.
	/// </summary>
	public float FlipRotation;

	public Vector3 HomePosition;

	private PlayerSide mViewSide;

	private EncounterFrame _encounterFrame;
	private GameObject _accessFrame;

	/// <summary>
	/// These sizes come from the tile and ice forms' colliders no matter which form is active.
	/// </summary>
	public float StandardWidth { get { return CardForm_Tile.GetCollider().size.x; } }
	public float StandardHeight { get { return CardForm_Tile.GetCollider().size.y; } }

	public float IceWidth { get { return CardForm_Ice.GetCollider().size.x; } }
	public float IceHeight { get { return CardForm_Ice.GetCollider().size.y; } }

	/// <summary>
	/// Hides every form and its stats and clears the access icons, so nothing shows until Refresh
	/// activates a form.
	/// </summary>
	private void Awake()
	{
		Forms = new List<CardForm>
		{
			CardForm_Tile,
			CardForm_Ice,
			CardForm_Full,
			CardForm_FullIce,
		};

		foreach(var form in Forms)
		{
			form.gameObject.SetActive(false);
			form.HideStats();
		}

		SetAccessIcon(AccessIconType.None, 0);
	}

	/// <summary>
	/// A null card gives a card-back object: Refresh still activates a form but hides its stats and
	/// returns early.
	/// </summary>
	public void Initialize(ClientCardInstance card, 
		Texture2D largeFrontImage, 
		Texture2D largeBackImage,
		Texture2D smallFrontImage,
		Texture2D smallBackImage)
	{
		CardInstance = card;
		CardInfo = card == null ? null : card.Info;

		if (CardInstance != null)
		{
			gameObject.name = string.Format("Card: {0}({1})", CardInstance.Info.Title, CardInstance.InstanceId);
		}
		else
		{
			gameObject.name = "CardBack";
		}

		CardForm_Tile.SetImageTextures(smallFrontImage, smallBackImage);
		// The ice form ignores the small back image passed in and loads its own back texture from
		// Resources instead.
		CardForm_Ice.SetImageTextures(smallFrontImage, Resources.Load<Texture2D>("IceBack2"));
		CardForm_Full.SetImageTextures(largeFrontImage, largeBackImage);
		CardForm_FullIce.SetImageTextures(largeFrontImage, largeBackImage);

		Refresh(CardInstance);
	}

	public void SetViewSide(PlayerSide side)
	{
		// Visibility in Refresh depends on the viewer side, so the card is redrawn at once.
		mViewSide = side;

		Refresh(CardInstance);
	}

	public bool IsInstalledIce()
	{
		// Used to choose the sideways ice forms.
		return CardInstance != null && CardInfo.Type == CardType.ICE && CardInstance.Zone == CardInstanceZoneType.CorpInstalled;
	}

	public void Refresh(ClientCardInstance cardInstance)
	{
		// Stats, names and rotations change only through this method.
		CardInstance = cardInstance;

		bool isInstalledIce = IsInstalledIce();

		CardForm desiredForm = null;
		if (mCardFormTypeOverride != CardFormType.None)
		{
			// Example: an override of Ice has value 2 and picks CardForm_Ice at index 2 of this
			// array.
			desiredForm = new[]{
				// None is not supported.
				null,
				// First value corresponds to 1. CardFormType.None has value of 0.
				CardForm_Tile,
				CardForm_Ice,
				CardForm_Full,
				CardForm_FullIce,
			}[(int)mCardFormTypeOverride];
		}
		else if (UnityGlobals.UseFullCardsOnBoard
			|| CardInstance?.Zone == CardInstanceZoneType.CorpScorePile
			|| CardInstance?.Zone == CardInstanceZoneType.RunnerScorePile)
		{
			// Always show variants of Full cards when Full cards setting is set,
			// or when in score piles, where we want to be able to see their points and influence.
			if (isInstalledIce)
			{
				desiredForm = CardForm_FullIce;
			}
			else
			{
				desiredForm = CardForm_Full;
			}
		}
		else if (isInstalledIce)
		{
			desiredForm = CardForm_Ice;
		}
		else
		{
			desiredForm = CardForm_Tile;
		}

		// The active object is toggled only when the form changes. The null-conditional covers the
		// first call, when no form is active yet.
		if (desiredForm != CurrentForm)
		{
			CurrentForm?.gameObject?.SetActive(false);
			CurrentForm = desiredForm;
			CurrentForm.gameObject.SetActive(true);
		}

		// Card backs stop here, so the code below can rely on a non-null instance.
		if (CardInstance == null)
		{
			CurrentForm.HideStats();
			return;
		}

		// An inactive card keeps its old image rotations until it is refreshed while active.
		if (gameObject.activeInHierarchy)
		{
			// Example: installed ice with FlipRotation 180 gets a 270 degree roll about Z, with
			// the front turned 180 and the back 360 about the up axis.
			float frontAngle = FlipRotation;
			float backAngle = frontAngle + 180;
			float iceAngle = 0;
			if (CardInfo.Type == CardType.ICE && CardInstance.Zone == CardInstanceZoneType.CorpInstalled)
			{
				iceAngle = 270;
			}
			Quaternion baseRotation = Quaternion.Euler(0, 0, iceAngle);
			Quaternion frontFlip = Quaternion.AngleAxis(frontAngle, Vector3.up);
			Quaternion backFlip = Quaternion.AngleAxis(backAngle, Vector3.up);
			foreach (var form in Forms)
			{
				form.SetFrontImageRotation(baseRotation * frontFlip);
				form.SetBackImageRotation(baseRotation * backFlip);
			}
		}

		// Cards in Heap or Archives draw desaturated, with nameplates, costs and strength hidden
		// unless Browsed.
		bool isInDiscardPile = CardInstance.Zone == CardInstanceZoneType.Heap || CardInstance.Zone == CardInstanceZoneType.Archives;

		bool showStuffIfSmall = !isInDiscardPile || Browsed;
		float saturation = !isInDiscardPile || Browsed ? 1 : 0;

		bool cardIsVisibleToViewer = CardInstance.ShouldShowCardToPlayer(mViewSide);
		// Unrezzed means that it's face-up, but whatever markers it is using aren't visible.
		bool isUnrezzed = CardInstance.Zone == CardInstanceZoneType.CorpInstalled && CardInstance.CardState != CardState.Rezzed && CardInstance.CardState != CardState.FaceUp;
		// A face counts as visible only if the viewer may see it, it is not an unrezzed corp
		// install and it is not face down.
		bool cardVisible = cardIsVisibleToViewer && !isUnrezzed && CardInstance.CardState != CardState.FaceDown;

		// Only the Rig zone counts as installed here; corp installs are handled by
		// installedAndRezzed when hiding the play cost.
		bool installed = CardInstance.Zone == CardInstanceZoneType.Rig;
		bool installedAndRezzed = CardInstance.Zone == CardInstanceZoneType.CorpInstalled && CardInstance.CardState == CardState.Rezzed;

		bool isAgendaCard = CardInstance.Info.Type == CardType.Agenda;
		// Nameplates appear only with the setting on, for cards the viewer may know whose face is
		// hidden; agendas use the left slot and other cards the right.
		bool showCardName = cardIsVisibleToViewer && UnityGlobals.ShowNameplates && (isUnrezzed || CardInstance.CardState == CardState.FaceDown);
		bool showCardNameAgenda = isAgendaCard && showCardName && showStuffIfSmall;
		bool showCardNameOther = !isAgendaCard && showCardName && showStuffIfSmall;

		// Example: FlipRotation 90 in mid flip counts as facing away, but exactly 0 or 180 does
		// not.
		bool cardIsFacingAway = FlipRotation > 0 && FlipRotation < 180;

		bool showIceStrength = !cardIsFacingAway && showStuffIfSmall && cardVisible && (CardInfo.Type == CardType.ICE || CardInfo.SubTypes.Contains(Subtype.Icebreaker));
		// cardVisible already implies cardIsVisibleToViewer, so agenda points show whenever the
		// viewer may know the card.
		bool showAgendaPoints = showStuffIfSmall && CardInfo.Type == CardType.Agenda && (cardVisible || cardIsVisibleToViewer);
		bool showTrashCost = showStuffIfSmall && (CardInfo.Type == CardType.Asset || CardInfo.Type == CardType.Upgrade) && cardVisible;
		// The advancement requirement is dropped once the agenda is in either score pile.
		bool showAdvancementCost = showStuffIfSmall && CardInfo.Type == CardType.Agenda && cardIsVisibleToViewer && (CardInstance.Zone != CardInstanceZoneType.CorpScorePile && CardInstance.Zone != CardInstanceZoneType.RunnerScorePile);

		CurrentForm.SetNameText(CardInfo.Title);
		CurrentForm.SetLeftNameVisible(showCardNameAgenda);
		CurrentForm.SetRightNameVisible(showCardNameOther);

		CurrentForm.SetSelected(Selected);
		CurrentForm.SetSaturation(saturation);
		CurrentForm.SetCounters(CardInstance.Credits, CardInstance.VirusCounters,
			CardInstance.AdvancementTokens, CardInstance.AgendaCounters, CardInstance.PowerCounters);

		CurrentForm.SetStrengthVisible(showIceStrength);
		CurrentForm.SetStrengthText(CardInstance.Strength);
		// The play cost hides once the card is in the Rig or is a rezzed corp install.
		CurrentForm.SetCostTextVisible(showStuffIfSmall && cardIsVisibleToViewer && CardInfo.HasCost && !installed && !installedAndRezzed);
		CurrentForm.SetCostText(CardInstance.CreditCost);
		CurrentForm.SetTrashCostVisible(showTrashCost);
		CurrentForm.SetTrashCostText(CardInstance.TrashCost);
		CurrentForm.SetAgendaPointsVisible(showAgendaPoints);
		CurrentForm.SetAgendaPointsText(CardInstance.AgendaPoints);
		CurrentForm.SetAdvancementCostVisible(showAdvancementCost);
		CurrentForm.SetAdvancementCostText(CardInstance.AdvancementCost);

		// Each icon covers both an ice subtype and its breaker subtype: Sentry or Killer give
		// Sentry, Barrier or Fracter give Barrier, CodeGate or Decoder give CodeGate. An empty
		// list is passed when strength is hidden.
		List<Subtype> subtypes = new List<Subtype>();
		if (showIceStrength)
		{
			if (CardInstance.Subtypes.Contains(Subtype.Sentry) || CardInstance.Subtypes.Contains(Subtype.Killer))
			{
				subtypes.Add(Subtype.Sentry);
			}
			if (CardInstance.Subtypes.Contains(Subtype.Barrier) || CardInstance.Subtypes.Contains(Subtype.Fracter))
			{
				subtypes.Add(Subtype.Barrier);
			}
			if (CardInstance.Subtypes.Contains(Subtype.CodeGate) || CardInstance.Subtypes.Contains(Subtype.Decoder))
			{
				subtypes.Add(Subtype.CodeGate);
			}
		}
		CurrentForm.SetSubtypes(subtypes);

		// While the card faces away, the hover highlight follows whether the face is visible;
		// otherwise hover is left unchanged.
		if (cardIsFacingAway)
		{
			SetHighlightEnabled(HighlightType.Hover, cardVisible);
		}
	}

	/// <summary>
	/// Each form is told whether the sideways ice form is showing, meaning installed ICE that is
	/// unrezzed with full cards off. This reads CardInstance, so it needs an instance.
	/// </summary>
	public void SetHighlightEnabled(HighlightType type, bool enabled)
	{
		foreach (var form in Forms)
		{
			var iceForm = CardInfo.Type == CardType.ICE && CardInstance.Zone == CardInstanceZoneType.CorpInstalled;
			var isRezzed = CardInstance.CardState == CardState.Rezzed;
			var showingIceForm = iceForm && !isRezzed && !UnityGlobals.UseFullCardsOnBoard;
			form.SetHighlightEnabled(type, enabled, showingIceForm);
		}
	}

	/// <summary>
	/// Sent to all four forms rather than only CurrentForm, so the call does not depend on which
	/// form is active.
	/// </summary>
	public void SetAccessIcon(AccessIconType type, int count)
	{
		foreach (var form in Forms)
		{
			form.SetAccessIcon(type, count);
		}
	}

	public void EnableVisibleToOtherPlayerIcon(bool enabled)
	{
		foreach (var form in Forms)
		{
			form.EnableVisibleToOtherPlayerIcon(enabled);
		}
	}

	/// <summary>
	/// isSafe is passed to every form; HideEncounterFrame undoes it on all of them.
	/// </summary>
	public void ShowEncounterFrame(bool isSafe)
	{
		foreach (var form in Forms)
		{
			form.ShowEncounterFrame(isSafe);
		}
	}

	public void HideEncounterFrame()
	{
		foreach (var form in Forms)
		{
			form.HideEncounterFrame();
		}
	}

	public void ShowAccessFrame()
	{
		foreach (var form in Forms)
		{
			form.ShowAccessFrame();
		}
	}

	public void HideAccessFrame()
	{
		foreach (var form in Forms)
		{
			form.HideAccessFrame();
		}
	}

	/// <summary>
	/// Snaps FlipRotation to 0 when the face should show and to 180 otherwise. Unlike Refresh, it
	/// also treats a Flipped instance as hidden.
	/// </summary>
	public void UpdateFlipRotation()
	{
		bool cardIsVisibleToViewer = CardInstance.ShouldShowCardToPlayer(mViewSide);
		// Unrezzed means that it's face-up, but whatever markers it is using aren't visible.
		bool isUnrezzed = CardInstance.Zone == CardInstanceZoneType.CorpInstalled && CardInstance.CardState != CardState.Rezzed && CardInstance.CardState != CardState.FaceUp;

		bool cardVisible = cardIsVisibleToViewer && !isUnrezzed && CardInstance.CardState != CardState.FaceDown && !CardInstance.Flipped;

		FlipRotation = cardVisible ? 0 : 180;
	}

	/// <summary>
	/// Unrezzed and FaceDown map to 180 and every other state to 0. Example: Unrezzed to Rezzed at
	/// t 0.25 gives 135; Mathf.Lerp clamps t.
	/// </summary>
	public void AnimateCardStateFlip(CardState startState, CardState endState, float t)
	{
		float startRotation = 0;
		float endRotation = 0;
		if (startState == CardState.Unrezzed || startState == CardState.FaceDown)
		{
			startRotation = 180;
		}
		if (endState == CardState.Unrezzed || endState == CardState.FaceDown)
		{
			endRotation = 180;
		}

		FlipRotation = Mathf.Lerp(startRotation, endRotation, t);
	}

	public BoxCollider GetCurrentCollider()
	{
		return CurrentForm.GetCollider();
	}

	public Vector2 GetBaseSize()
	{
		return GetCurrentCollider().size;
	}

	private Vector3 GetColliderCenter()
	{
		return GetCurrentCollider().center;
	}

	///<summary>Rect in world space.</summary>
	public Rect GetBaseRect()
	{
		// Transform scale and rotation are ignored: the collider's local size and center are added
		// to the world position unchanged.
		Vector2 baseSize = GetBaseSize();
		Vector3 colliderCenter = GetColliderCenter();

		float width = baseSize.x;
		float height = baseSize.y;

		return new Rect(
			transform.position.x + colliderCenter.x - width / 2, 
			transform.position.y + colliderCenter.y - height / 2, 
			width, height);
	}

	///<summary>Rect in world space.</summary>
	public Rect GetRect()
	{
		// Width and height are scaled by local scale but the center offset is not. Example: a 2 by
		// 3 collider at scale 0.5 gives a 1 by 1.5 rect.
		Vector2 baseSize = GetBaseSize();
		Vector3 colliderCenter = GetColliderCenter();

		float width = baseSize.x * transform.localScale.x;
		float height = baseSize.y * transform.localScale.y;

		return new Rect(
			transform.position.x + colliderCenter.x - width / 2, 
			transform.position.y + colliderCenter.y - height / 2, 
			width, height);
	}

	/// <summary>
	/// Moves the card so GetRect's bottom-left corner lands on the point while keeping the
	/// pivot-to-corner offset; z comes from the argument because delta.z is zeroed.
	/// </summary>
	public void SetBottomLeftPosition(Vector3 bottomLeft)
	{
		Rect r = GetRect();

		Vector3 localBottomLeft = new Vector3(r.xMin, r.yMin, 0);
		Vector3 delta = transform.position - localBottomLeft;
		delta.z = 0;

		transform.position = bottomLeft + delta;
	}

	public Vector3 GetBottomLeftPosition()
	{
		float x = GetRect().xMin;
		float y = GetRect().yMin;
		// The rect is 2D, so z is taken from the transform.
		float z = transform.position.z;

		return new Vector3(x, y, z);
	}
	public Vector3 GetLocalCardCenter()
	{
		// The rect center has z 0 before conversion, and z is forced to 0 again after mapping into
		// local space.
		Rect r = GetRect();
		Vector3 worldCenter = r.center;
		Vector3 localCenter = transform.InverseTransformPoint(worldCenter);
		localCenter.z = 0;
		return localCenter;
	}

	private void OnDrawGizmos()
	{
	}

	public CardForm DEBUG_Form_Tile { get { return CardForm_Tile; } }
	public CardForm DEBUG_Form_Ice { get { return CardForm_Ice; } }
}
