/*
 * Draws a 0 to 1 progress as eight radial sprites that tint from opaque red at 0 toward faint
 * white at 1.
 */
using UnityEngine;

public class BallRadialProgressBar : MonoBehaviour
{
    public GameObject[] progressRadials = new GameObject[8];
    
    public void SetProgress(float progress)
    {
        float valueR = 1;
        float valueG = progress;
        float valueB = progress;
        float valueA = 1 - progress * 0.9f;

        for (int progressRadialIndex = 0; progressRadialIndex < 8; progressRadialIndex++)
        {
            // At 0.5, sprites 0 to 3 show.
            progressRadials[progressRadialIndex].SetActive(progress > progressRadialIndex / 8f);
            progressRadials[progressRadialIndex].GetComponent<SpriteRenderer>().color = new Color(valueR, valueG, valueB, valueA);
        }
    }
}
