using UnityEngine;

/// <summary>
/// A bike's gas, control and brake, read from GameProfile with per-bike defaults. Top speed is 3 x
/// gas; each stat takes five upgrades of 5, so its max is the start value + 25.
/// </summary>
public class BikeStats
{
    // Start values by bike id.
    private static float[] startValues = new float[] { 30, 35, 40 };
    private const float upgradeRange = 25;

    private int id;

    public float gas;
    public float control;
    public float brake;

    public float gasMax;
    public float controlMax;
    public float brakeMax;

    public BikeStats(int _id)
    {
        id = _id;
        float _start = startValues[_id];

        gas = GameProfile.instance.GetBikeParam(id, "gas", _start);
        control = GameProfile.instance.GetBikeParam(id, "control", _start);
        brake = GameProfile.instance.GetBikeParam(id, "brake", _start);

        gasMax = _start + upgradeRange;
        controlMax = _start + upgradeRange;
        brakeMax = _start + upgradeRange;
    }

    public void Save()
    {
        GameProfile.instance.SetBikeParam(id, "gas", gas);
        GameProfile.instance.SetBikeParam(id, "control", control);
        GameProfile.instance.SetBikeParam(id, "brake", brake);
    }

    /// <summary>
    /// White until a colour is set.
    /// </summary>
    public static Color GetColor(int _id)
    {
        return new Color(GameProfile.instance.GetBikeParam(_id, "colorR", 1f),
            GameProfile.instance.GetBikeParam(_id, "colorG", 1f),
            GameProfile.instance.GetBikeParam(_id, "colorB", 1f));
    }

    public static void SetColor(int _id, Color _color)
    {
        GameProfile.instance.SetBikeParam(_id, "colorR", _color.r);
        GameProfile.instance.SetBikeParam(_id, "colorG", _color.g);
        GameProfile.instance.SetBikeParam(_id, "colorB", _color.b);
    }
}
