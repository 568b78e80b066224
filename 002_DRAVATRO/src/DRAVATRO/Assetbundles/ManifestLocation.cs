/*
 * Where AssetbundleManager fetches bundle manifests from; flags, so both can be set.
 */
using System;

namespace DRAVATRO.Assetbundles
{
    [Flags]
    public enum ManifestLocation
    {
        Local = 1,
        Server = 2,
    }
}
