/// <summary>
/// Location scene names, indexed from 0 (level data locations are 1-based).
/// </summary>
public static class Main
{
    public static string[] sceneLocations = new string[] { "Location_1", "Location_2", "Location_3" };
}
