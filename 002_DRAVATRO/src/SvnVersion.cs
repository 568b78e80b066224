/// <summary>
/// Exposes one public static string, Version, which is not readonly and can be reassigned.
/// </summary>
public static class SvnVersion
{
    public static string Version = "122215";
}
