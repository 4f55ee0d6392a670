/*
 * Animates a highlight each frame, oscillating its scale around the scale it had at Start and its
 * material alpha between two bounds.
 */
using UnityEngine;

/// <summary>
/// Pulses the scale and opacity of a card highlight.
/// </summary>
public class CardHighlight : MonoBehaviour
{
    public float MinAlpha;
    public float MaxAlpha;
    public float MinScale;
    public float MaxScale;
    public float Frequency;
    
    private Vector3 mInitialScale;
    
    void Start()
    {
        mInitialScale = transform.localScale;
    }
    
    void Update()
    {
        // pulse runs from 0 to 1 as a sine of time at Frequency cycles per second. With Frequency
        // 1 at time 0.25, pulse is 1, so MaxAlpha and MaxScale apply.
        float pulse = Mathf.Sin(Time.time * Frequency * Mathf.PI * 2f) * 0.5f + 0.5f;
        float alpha = Mathf.Lerp(MinAlpha, MaxAlpha, pulse);
        float scaleMult = Mathf.Lerp(MinScale, MaxScale, pulse);
        
        // Apply scale
        transform.localScale = mInitialScale * scaleMult;
        
        // Apply opacity
        var renderer = GetComponent<Renderer>();
        var mat = renderer.material;
        Color col = mat.color;
        col.a = alpha;
        mat.color = col;
    }
}
