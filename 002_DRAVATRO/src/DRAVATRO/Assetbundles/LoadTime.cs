/*
 * When AssetbundleManager initializes itself: in its Awake or in its Start.
 */
namespace DRAVATRO.Assetbundles
{
    public enum LoadTime
    {
        Awake,
        Start,
    }
}
