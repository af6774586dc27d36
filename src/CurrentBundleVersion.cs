/// <summary>
/// Exposes the bundle version string as one static read-only field.
/// </summary>
public static class CurrentBundleVersion
{
    public static readonly string version = "0.9.0.12";
}
