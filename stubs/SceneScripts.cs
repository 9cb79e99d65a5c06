// Stand-ins for the scene's other scripts, written from their callers: the sky, the wireframe
// switch and the camera's image effects. The effects hold their settings only, since the renderer
// that would draw them isn't rebuilt.
using UnityEngine;

// The sky light and backdrop.
public class Sky : MonoBehaviour
{
	public static Sky activeSky;

	public float diffIntensity = 1f;
	public float specIntensity = 1f;
	public float camExposure = 1f;
	public bool showSkybox = true;

	// A sky that wakes while none is active becomes it.
	void Awake()
	{
		if (!activeSky)
			activeSky = this;
	}

	public void ShowSkybox(bool show)
	{
		showSkybox = show;
	}

	public void Apply()
	{
		activeSky = this;
	}
}

public class Wireframe
{
	public static bool calculate;
	public static bool showWireframes;
}

public class AntialiasingAsPostEffect : MonoBehaviour
{
}

public class ContrastEnhance : MonoBehaviour
{
	public float intensity;
}

public class DepthOfFieldScatter : MonoBehaviour
{
	public float aperture;
	public float focalLength;
	public float focalSize;
}

public class Bloom : MonoBehaviour
{
	public float bloomIntensity;
	public float bloomThreshhold;
}

public class Vignetting : MonoBehaviour
{
	public float intensity;
	public float chromaticAberration;
}

public class NoiseEffect : MonoBehaviour
{
	public float grainIntensityMin;
	public float grainIntensityMax;
	public bool monochrome;
	public float grainSize;
}
