/*
 * Target platform and platform type of a build, stored by name in BundleInfo. The first six
 * Platform values line up with ApplicationSettings' generic platform names; the _Last values mark
 * an unset BundleInfo.
 */
namespace DRAVATRO.ApplicationSetting
{
    public enum Platform
    {
        Editor = 0,
        iOS = 1,
        AppleTV = 2,
        Android = 3,
        Arcade = 4,
        WebGL = 5,

        Platform_Last,
    }

    public enum PlatformType
    {
        Type_Last,
    }
}
