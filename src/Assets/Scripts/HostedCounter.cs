/*
 * Drives a hosted counter display, caching its material and last colour so colour and text are
 * written only when they change.
 */
using UnityEngine;
using TMPro;

public class HostedCounter : MonoBehaviour
{
	[SerializeField] private GameObject mAdvancementFrame;
	[SerializeField] private GameObject mGenericCounterObject;
	[SerializeField] private TextMeshPro mText;

	private Color mColor;
	private Material mMaterial;

	public GameObject advancementFrame
	{
		get
		{
			return mAdvancementFrame;
		}
	}

	public GameObject genericCounterObject
	{
		get
		{
			return mGenericCounterObject;
		}
	}

	public void SetColor(Color counterColor)
	{
		// The first call takes the renderer's material instance and seeds the cached colour from
		// it.
		if (mMaterial == null)
		{
			mMaterial = mGenericCounterObject.GetComponent<Renderer>().material;
			mColor = mMaterial.color;
		}
		if (mColor != counterColor)
		{
			mColor = counterColor;
			mMaterial.color = mColor;
		}
	}

	public void SetText(string counterText)
	{
		if (mText.text != counterText)
		{
			mText.text = counterText;
		}
	}
}
