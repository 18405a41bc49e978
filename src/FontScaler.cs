/*
 * Scales font sizes in proportion to screen height.
 */
using UnityEngine;

public class FontScaler
{
    public static float uiBaseScreenHeight = 480;

    public static int GetScaledFontSize(int baseFontSize)
    {
        // At height 960 the ratio is 2, so 50 becomes 100.
        float fontRatio = Screen.height / uiBaseScreenHeight;

        return Mathf.RoundToInt(baseFontSize * fontRatio);
    }
}
