// Stand-in for PigeonCoopToolkit's Effects.Trails Trail: whether the trail emits. No trail is drawn.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    public class Trail : MonoBehaviour
    {
        public bool Emit = true;
    }
}
