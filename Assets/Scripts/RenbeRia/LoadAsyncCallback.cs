/*
 * Enumerator-returning loader signature that takes a bundle path and an asset name.
 */
using System.Collections;

namespace RenbeRia
{
    public delegate IEnumerator LoadAsyncCallback(string bundlepath, string assetname);
}
