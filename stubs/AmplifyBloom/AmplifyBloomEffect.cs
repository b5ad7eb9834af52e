// Stand-in for Amplify Bloom: the bloom component holding its intensity
using UnityEngine;

namespace AmplifyBloom
{
    public class AmplifyBloomEffect : MonoBehaviour
    {
        public float OverallIntensity { get; set; }
    }
}
