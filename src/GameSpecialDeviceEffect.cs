/*
 * Draws the scope's scan overlay. While active, Update bounces a background between y 0 and -450.
 * Each AnimateLines call sweeps an upper and a lower line across the GUI camera's screen extents,
 * in opposite directions, over speedtime seconds. Off parks the lines at the screen edges and
 * hides the whole object.
 */
using UnityEngine;
using System.Collections;

public class GameSpecialDeviceEffect : MonoBehaviour {
	public Transform	upperBgLine;
	public Transform	lowerBgLine;
	public Transform	background;
	public Transform	upperLine;
	public Transform	lowerLine;
	public GameObject	lines;

	public float		backgroundspeed = 5f;
	/// <summary>
	/// Sweep duration in seconds; the device lowers it to its pulse interval.
	/// </summary>
	public float		speedtime = 1f;

	private bool		isDownMove = true;

	private tk2dCamera	guicamera;

	// Use this for initialization
	void Start () {
		guicamera = transform.parent.root.GetComponent<tk2dCamera>();
		SetupBgLines();
	}

	public void On() {
		this.gameObject.SetActive(true);
	}

	public void AnimateLines() {
		StartCoroutine( "LinesAnimation" );
	}

	/// <summary>
	/// t/speedtime runs from 0 to 1, so each line moves from 50 units beyond one edge to 50 beyond
	/// the other. With speedtime 1 at 60 fps, this takes about 60 frames.
	/// </summary>
	IEnumerator LinesAnimation() {
		lines.SetActive( true );

		upperLine.localPosition	= new Vector3( upperLine.localPosition.x, guicamera.ScreenExtents.yMax + 50f, upperLine.localPosition.z );
		lowerLine.localPosition	= new Vector3( lowerLine.localPosition.x, guicamera.ScreenExtents.yMin - 50f, lowerLine.localPosition.z );

		float t = 0;
		while( t < speedtime ) {
			upperLine.localPosition	= new Vector3( upperLine.localPosition.x, Mathf.Lerp(guicamera.ScreenExtents.yMax + 50f, guicamera.ScreenExtents.yMin - 50f, t / speedtime), upperLine.localPosition.z );
			lowerLine.localPosition	= new Vector3( lowerLine.localPosition.x, Mathf.Lerp(guicamera.ScreenExtents.yMin - 50f, guicamera.ScreenExtents.yMax + 50f, t / speedtime), lowerLine.localPosition.z );

			yield return 0;

			t+= Time.deltaTime;
		}

		lines.SetActive( false );
	}

	public void Off() {
		try { 
			StopCoroutine( "LinesAnimation" );
			upperLine.localPosition	= new Vector3( upperLine.localPosition.x, guicamera.ScreenExtents.yMax + 5f, upperLine.localPosition.z );
			lowerLine.localPosition	= new Vector3( lowerLine.localPosition.x, guicamera.ScreenExtents.yMin - 5f, lowerLine.localPosition.z );
			this.gameObject.SetActive(false);
		} catch (System.Exception) { LogCallback.Instance.Trace ("NoiseEffect.Off", string.Empty); } 
	}

	void SetupBgLines() {
		upperBgLine.localPosition	= new Vector3( upperBgLine.localPosition.x, guicamera.ScreenExtents.yMax + 5f, upperBgLine.localPosition.z );
		lowerBgLine.localPosition	= new Vector3( lowerBgLine.localPosition.x, guicamera.ScreenExtents.yMin - 5f, lowerBgLine.localPosition.z );
	}

	// Update is called once per frame
	void Update () {
		// The speed is per frame, not scaled by time. At 5 units per frame, the background goes
		// from 0 to -450 in 90 frames, then reverses.
		background.localPosition	= new Vector3( background.localPosition.x, background.localPosition.y - (isDownMove ? backgroundspeed : -backgroundspeed), background.localPosition.z );

		if( isDownMove ) {
			if( background.localPosition.y <= -450f ) {
				isDownMove = false;
			}
		}

		if( !isDownMove ) {
			if( background.localPosition.y >= 0f ) {
				isDownMove = true;
			}
		}
	}
}
