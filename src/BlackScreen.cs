using UnityEngine;

/// <summary>
/// A black plane over the screen. showFlag fades it in and hideFlag fades it out, each over
/// showhideSpeed seconds; a flag is cleared when its fade ends.
/// </summary>
public class BlackScreen : MonoBehaviour
{
	public float showhideSpeed = 1f;
	public bool showFlag;
	public bool hideFlag;
	private float alpha;

	void Update()
	{
		if(showFlag)
		{
			alpha = Mathf.Clamp(alpha + Time.deltaTime / showhideSpeed, 0f, 1f);
			if(alpha >= 1f)
				showFlag = false;
		}
		else if(hideFlag)
		{
			alpha = Mathf.Clamp(alpha - Time.deltaTime / showhideSpeed, 0f, 1f);
			if(alpha <= 0f)
				hideFlag = false;
		}
		GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, alpha);
	}
}
