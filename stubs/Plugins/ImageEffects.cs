// Stand-in for the camera image effects FastBloom and CameraMotionBlur: plain components holding their values
// (nothing is rendered).
using UnityEngine;

public class FastBloom : MonoBehaviour
{
	public float intensity = 0f;
}

public class CameraMotionBlur : MonoBehaviour
{
	public float maxVelocity = 0f;
}
