using UnityEngine;

public static class StandardShaderUtils
{
    //Values of the Standard shader's _Mode
    public enum BlendMode
    {
        Opaque = 0,
        Fade = 2
    }

    //Nothing here draws, so the mode the Standard shader reads is all there is to set
    public static void ChangeRenderMode(Material material, BlendMode blendMode)
    {
        material.SetFloat("_Mode", (float)blendMode);
    }
}
