using UnityEngine;

/// <summary>
/// Turns finger drags into forces, so a drag of the same length in inches pushes equally hard on
/// every screen.
/// </summary>
public static class GeneralHelper
{
    // Force per pixel of drag on a 160 dpi screen.
    const float BaseDpi = 160f;
    const float ForcePerBasePixel = 10f;

    /// <summary>
    /// Screen.dpi is 0 when the device does not report it; the base density is assumed then.
    /// </summary>
    public static float CalculateFingerDragFactor(float dpi)
    {
        if (dpi <= 0f)
        {
            dpi = BaseDpi;
        }

        return ForcePerBasePixel * BaseDpi / dpi;
    }

    /// <summary>
    /// The drag's screen x and y become the pitch's x and z (the camera looks down on the pitch,
    /// screen up toward blue's goal). A negative factor mirrors the force for a player who sees
    /// the pitch the other way round.
    /// </summary>
    public static Vector3 CalculateActivePlayerForce(Vector3 drag, float factor)
    {
        return new Vector3(drag.x * factor, 0f, drag.y * factor);
    }
}
