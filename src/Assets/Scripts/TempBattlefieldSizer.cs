/*
 * Divides a board of mWidth by mHeight units into one rectangle per play area, each given as
 * fractions of the board and scaled by Place. Awake lays the rects out for the default corporation
 * side so they are set before use, and SetSide recomputes all of them for another seat.
 */
using UnityEngine;

public class TempBattlefieldSizer : MonoBehaviour
{
    [SerializeField] private float mWidth = 16f;
    [SerializeField] private float mHeight = 9f;

    public float Width => mWidth;
    public float Height => mHeight;
    public Rect AreaRect => new Rect(0f, 0f, mWidth, mHeight);

    public Rect CorpRect { get; private set; }
    public Rect HeapStackIdRect { get; private set; }
    public Rect RigRect { get; private set; }
    public Rect AccessRect { get; private set; }
    public Rect CorpScoreRect { get; private set; }
    public Rect RunnerScoreRect { get; private set; }
    public Rect PlayRect { get; private set; }

    private PlayerSide mSide = PlayerSide.Corporation;

    private void Awake()
    {
        SetSide(mSide);
    }

    // Areas are laid out for the corp seated at the bottom and mirrored when the runner is
    public void SetSide(PlayerSide side)
    {
        mSide = side;

        CorpRect = Place(0.00f, 0.05f, 0.78f, 0.42f);
        AccessRect = Place(0.10f, 0.47f, 0.68f, 0.10f);
        RigRect = Place(0.00f, 0.60f, 0.60f, 0.35f);
        HeapStackIdRect = Place(0.60f, 0.60f, 0.18f, 0.35f);
        PlayRect = Place(0.78f, 0.30f, 0.10f, 0.40f);
        CorpScoreRect = Place(0.88f, 0.05f, 0.12f, 0.42f);
        RunnerScoreRect = Place(0.88f, 0.53f, 0.12f, 0.42f);
    }

    private Rect Place(float x, float y, float width, float height)
    {
        // Fractions become board units: on the default 16 by 9 board, CorpRect's (0, 0.05, 0.78,
        // 0.42) becomes x 0, y 0.45, width 12.48, height 3.78. Any side other than Corporation
        // goes through MirrorRectVerticallyInSpace within AreaRect.
        var rect = new Rect(x * mWidth, y * mHeight, width * mWidth, height * mHeight);
        return mSide == PlayerSide.Corporation ? rect : UnityUtilities.MirrorRectVerticallyInSpace(rect, AreaRect);
    }
}
