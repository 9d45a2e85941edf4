/*
 * Declares an empty internal class with no members.
 */
using UnityEngine;

namespace Lanreto
{
    internal class DDAssetBundle
    {
    }
}
