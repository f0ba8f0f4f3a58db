using UnityEngine;

/// <summary>
/// The thermal-vision button; its mask shows the used part of the battery.
/// </summary>
public class SpecialButton : MonoBehaviour
{
	public tk2dUIProgressBar mask;

	public void SetMask(float worktime, float workedtime)
	{
		// An empty battery shows as all used.
		mask.Value = worktime > 0f ? Mathf.Clamp(workedtime / worktime, 0f, 1f) : 1f;
	}
}
