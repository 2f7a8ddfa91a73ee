// Stand-in for the Translucent Image asset's blur source component (LeTai.Asset.TranslucentImage), written from how the game's scripts use it.
using UnityEngine;

namespace LeTai.Asset.TranslucentImage
{
    public class TranslucentImageSource : MonoBehaviour { }
}
