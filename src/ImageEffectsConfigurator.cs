/*
 * At start, copies the bloom options onto a Bloom component on this camera, if one exists.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class ImageEffectsConfigurator : MonoBehaviour
{
	void Start ()
	{
		Bloom bloom = GetComponent<Bloom>();
		if(bloom != null)
		{
			switch(Options.BloomQuality)
			{
				case 0:
					bloom.enabled = false;
					break;
				case 1:
					bloom.quality = Bloom.BloomQuality.Cheap;
					break;
				case 2:
					bloom.quality = Bloom.BloomQuality.High;
					break;
			}
			// Adds one, so an option value of 0 still gives one blur iteration.
			bloom.bloomBlurIterations = Options.BloomIterations + 1;
		}
	}
}
