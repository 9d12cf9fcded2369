/// <summary>
/// What the FirstLoading scene loads next, set before it is loaded.
/// </summary>
public static class LoadingOptions
{
    public static string TargetScene = "StartMenu";
    public static float LogoNormalizedTime;
}
