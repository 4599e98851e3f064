// Stand-in for the Standard Assets Bloom image effect (global namespace), with the settings ImageEffectsConfigurator sets.
using UnityEngine;

public class Bloom : MonoBehaviour
{
    public enum BloomQuality { Cheap = 0, High = 1 }

    public BloomQuality quality = BloomQuality.High;
    public int bloomBlurIterations = 2;
}
