// Stand-in for DigitalRuby's LightningBolt: the bolt's two ends. No bolt is drawn. (The asset's LightningBoltAnimationMode
// is in the game's source.)
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
    public class LightningBoltScript : MonoBehaviour
    {
        public GameObject StartObject;
        public GameObject EndObject;

        /// <summary>Drops the bolt drawn so far; nothing is drawn in this stand-in.</summary>
        public void Clear() { }
    }
}
