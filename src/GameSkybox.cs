/*
 * Tints the skybox material with a hue from the given value, at full saturation and brightness.
 */
using UnityEngine;

public class GameSkyBox
{
    public static void SetColor(float color)
    {
        Color c = Color.HSVToRGB(color, 1, 1);
        RenderSettings.skybox.color = c;
    }
}
