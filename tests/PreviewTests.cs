/*
 * Drives the element preview with simulated mouse and touch input, then checks its rotation, tilt
 * limit, idle spin and scale. Drag holds the preview button for a number of frames and feeds the
 * same delta each frame. It then clears input, releases the button and returns the element's local
 * Euler angles. Rotation carries over between drags on one scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PreviewTests
{
	static Vector3 Drag(Scenes.PreviewScene s, float dx, float dy, int frames, SniperArena.InputType input = SniperArena.InputType.mouse)
	{
		s.button.Press(0);
		for (int i = 0; i < frames; i++)
		{
			if (input == SniperArena.InputType.mouse) { Host.axes["Mouse X"] = dx; Host.axes["Mouse Y"] = dy; }
			else Host.touches = new List<Touch> { new Touch { fingerId = 0, deltaPosition = new Vector2(dx, dy), deltaTime = Scenes.FrameTime } };
			Host.Frame(Scenes.FrameTime);
		}
		Host.axes.Clear();
		Host.touches.Clear();
		s.button.Release();
		return s.rotate.element.localRotation.eulerAngles;
	}

	[Theory]
	[InlineData(SniperArena.InputType.mouse)]
	[InlineData(SniperArena.InputType.touch)]
	public void ADragTurnsTheElementThatWay(SniperArena.InputType input)
	{
		Vector3 e = Drag(Scenes.Preview(input), 2f, 1f, 10, input);
		// Euler angles wrap into 0 to 360, so this yaw range excludes zero and small positive
		// turns. The tilt must be a small positive angle.
		Assert.InRange(e.y, 180f, 359.5f);
		Assert.InRange(e.x, 0.1f, 30f);
	}

	[Fact]
	public void AFingerHeldStillTurnsNothing()
	{
		Vector3 e = Drag(Scenes.Preview(SniperArena.InputType.touch), 0f, 0f, 30, SniperArena.InputType.touch);
		Assert.Equal(new Vector3(0f, 0f, 0f).ToString(), e.ToString());
	}

	[Fact]
	public void TheTiltStaysWithinLimitY()
	{
		Scenes.PreviewScene s = Scenes.Preview(SniperArena.InputType.mouse);
		// Twenty frames of strong upward motion push the tilt past its limit. A motionless drag of
		// 120 more frames must leave it at 45, to one decimal.
		Drag(s, 0f, 20f, 20);
		Vector3 e = Drag(s, 0f, 0f, 120);
		Assert.Equal(45f, e.x, 1);
	}

	[Fact]
	public void InputIsDroppedWhileTheLoaderShows()
	{
		Scenes.PreviewScene s = Scenes.Preview(SniperArena.InputType.mouse);
		s.loader.SetActive(true);
		Vector3 e = Drag(s, 5f, 5f, 20);
		Assert.Equal(new Vector3(0f, 0f, 0f).ToString(), e.ToString());
	}

	[Fact]
	public void AfterResetTimeTheElementSpinsAboutY()
	{
		Scenes.PreviewScene s = Scenes.Preview(SniperArena.InputType.mouse);
		Drag(s, 0f, 10f, 5);
		// Just before resetTime the tilt is still held. Over the next 4 s it returns to level,
		// where x reads near 0 or 360, while the yaw spins into 20 to 80.
		Host.RunUntil(() => false, s.rotate.resetTime - 0.2f);
		Assert.True(s.rotate.element.localRotation.eulerAngles.x > 5f);
		Host.RunUntil(() => false, 4f);
		Vector3 e = s.rotate.element.localRotation.eulerAngles;
		Assert.InRange(e.y, 20f, 80f);
		Assert.True(e.x < 1f || e.x > 359f);
	}

	[Fact]
	public void APinchScalesWithinOneAndThree()
	{
		Scenes.PreviewScene s = Scenes.Preview(SniperArena.InputType.touch);
		s.button.Press(0);
		for (int i = 0; i < 60; i++)
		{
			// The finger gap widens from 100 to 390 over frames 0 to 29, then narrows from 400 to
			// 110. At frame 29 deltaScale is exactly 3 but localScale lies between 2 and 3, so the
			// scale trails its target.
			float d = i < 30 ? 100f + i * 10f : 400f - (i - 30) * 10f;
			Host.touches = new List<Touch> { new Touch { fingerId = 0, position = new Vector2(500f, 400f) }, new Touch { fingerId = 1, position = new Vector2(500f + d, 400f) } };
			Host.Frame(Scenes.FrameTime);
			Assert.InRange(s.rotate.deltaScale, 1f, 3f);
			if (i == 29) { Assert.Equal(3f, s.rotate.deltaScale, 3); Assert.InRange(s.rotate.element.localScale.x, 2f, 3f); }
		}
		Assert.Equal(1f, s.rotate.deltaScale, 3);
	}

	[Fact]
	public void TheWheelKeepsTheScaleWithinOneAndThree()
	{
		Scenes.PreviewScene s = Scenes.Preview(SniperArena.InputType.mouse);
		s.rotate.deltaScale = 2.9f;
		Host.axes["Mouse ScrollWheel"] = 0.1f;
		Host.RunUntil(() => false, 1f);
		Assert.InRange(s.rotate.deltaScale, 2.9f, 3f);
		Host.axes["Mouse ScrollWheel"] = -0.1f;
		Host.RunUntil(() => false, 3f);
		Assert.InRange(s.rotate.deltaScale, 1f, 1.1f);
		Assert.InRange(s.rotate.element.localScale.x, 1f, 1.2f);
	}
}
