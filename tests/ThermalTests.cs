/*
 * Runs the thermal device through its power cycle in the game scene and checks the counter, ground
 * shaders, lighting, enemy materials, sounds and server reports. Press holds Space for one frame,
 * which toggles the device through poweron to on, or through poweroff to off. Host.RunUntil
 * reports whether its condition came true in time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ThermalTests
{
	static void Press(Scenes.GameScene s)
	{
		Host.keys.Add(KeyCode.Space);
		Host.Frame(Scenes.FrameTime);
		Host.keys.Clear();
	}

	static string[] Materials(GameEnemy e)
	{
		return e.GetComponentsInChildren<Renderer>().Select(r => r.sharedMaterial.name).ToArray();
	}

	[Fact]
	public void TheDeviceScansUntilTheBatteryRunsOutThenRestoresTheScene()
	{
		Scenes.GameScene s = Scenes.Game(0f);
		GameSpecialDevice d = s.device;
		Host.Frame(Scenes.FrameTime);
		Assert.Equal("25", d.counterMesh.text);
		Press(s);
		Assert.Equal(GameSpecialDevice.States.poweron, d.state);
		Assert.True(Host.RunUntil(() => d.state == GameSpecialDevice.States.on, 3f));
		// While the device is on, the ground uses nolightmap shaders and the lightmaps and flare
		// layer are off. The asserts after off check that each of these is restored.
		Assert.Equal(new[] { "Mobile/Bumped_Diffuse_nolightmap", "Mobile/Diffuse_nolightmap" }, s.ground.Select(r => r.material.shader.name));
		Assert.Null(LightmapSettings.lightmaps);
		Assert.False(Object.FindObjectOfType<FlareLayer>().enabled);
		Assert.True(Host.RunUntil(() => Materials(s.enemies[1])[0] == "Detected", 5f));
		Assert.Equal(new[] { "Detected", "DetectedBody", "Detected" }, Materials(s.enemies[0]));
		// The counter runs from 25 down to 0 within 25 s, and the device then powers down by
		// itself.
		Assert.True(Host.RunUntil(() => d.state == GameSpecialDevice.States.poweroff, 25f));
		Assert.Equal("0", d.counterMesh.text);
		Assert.True(Host.RunUntil(() => d.state == GameSpecialDevice.States.off, 3f));
		Assert.Equal(new[] { "Mobile/Bumped Diffuse", "Mobile/Diffuse" }, s.ground.Select(r => r.material.shader.name));
		Assert.Equal(0.5f, RenderSettings.ambientLight.r);
		Assert.NotNull(LightmapSettings.lightmaps);
		Assert.True(Object.FindObjectOfType<FlareLayer>().enabled && d.gunLights.activeSelf);
		Assert.Equal(new[] { "Head", "Body", "Weapon" }, Materials(s.enemies[0]));
		Assert.Equal(new[] { "play vision_activate", "play vision_scan", "play vision_finish", "stop vision_scan", "stop vision_finish", "play vision_deactivate" }, Host.audio);
		Press(s);
		// With the counter at 0, a press leaves the device off.
		Assert.Equal(GameSpecialDevice.States.off, d.state);
	}

	[Fact]
	public void APressWhileSwitchingIsIgnored()
	{
		Scenes.GameScene s = Scenes.Game(0f);
		Host.Frame(Scenes.FrameTime);
		Press(s);
		Host.RunUntil(() => false, 1f);
		// This press arrives while the device is still powering on and is ignored. Only the later
		// press, made while the device is on, starts poweroff.
		Press(s);
		Assert.True(Host.RunUntil(() => s.device.state == GameSpecialDevice.States.on, 2f));
		Press(s);
		Assert.Equal(GameSpecialDevice.States.poweroff, s.device.state);
	}

	[Fact]
	public void AnEmptyBatteryHidesTheButton()
	{
		Scenes.GameScene s = Scenes.Game(0f);
		// With no helmet battery and no weapon bonus, the button is hidden and its mask is full.
		Helmets.GetActiveHelmet().attributes.battery = 0;
		Weapons.GetActiveWeapon().ir_bonus = 0;
		Host.Frame(Scenes.FrameTime);
		Assert.False(s.button.gameObject.activeSelf);
		Assert.Equal(1f, s.button.GetComponent<SpecialButton>().mask.Value);
	}

	[Fact]
	public void WorkTimesReachTheServerAtMostOnceInThreeSeconds()
	{
		Scenes.GameScene s = Scenes.Game(0f);
		Host.Frame(Scenes.FrameTime);
		Press(s);
		Host.RunUntil(() => s.device.workedtime > 1.2f, 5f);
		Assert.True(Scenes.server.requests.Count <= 1);
		int before = Scenes.server.requests.Count;
		// At most one report is sent by 1.2 s of work. After 3.1 s of real sleep, exactly one more
		// report, ir_work_time:2, is expected.
		System.Threading.Thread.Sleep(3100);
		Host.RunUntil(() => s.device.workedtime > 3.2f, 5f);
		Assert.Equal(before + 1, Scenes.server.requests.Count);
		Assert.Equal("ir_work_time:2", Scenes.server.requests.Last());
	}

	[Fact]
	public void ResetPlaysTheWarningAgain()
	{
		Scenes.GameScene s = Scenes.Game(0f);
		Host.Frame(Scenes.FrameTime);
		Press(s);
		Assert.True(Host.RunUntil(() => s.device.state == GameSpecialDevice.States.off, 35f));
		// Reset refills the counter to 25, so a second full run plays the finish sound again.
		s.device.Reset();
		Assert.Equal("25", s.device.counterMesh.text);
		Press(s);
		Assert.True(Host.RunUntil(() => s.device.state == GameSpecialDevice.States.off, 35f));
		Assert.Equal(2, Host.audio.Count(a => a == "play vision_finish"));
	}

	[Fact]
	public void AnEnemyOnceDetectedKeepsItsDetectedMaterial()
	{
		Scenes.GameScene s = Scenes.Game(100f);
		SkinnedMeshRenderer head = s.enemies[0].GetComponentsInChildren<SkinnedMeshRenderer>()[0];
		// Enemy 0's head starts with the detected head material. After the scan, its other parts
		// turn Hided but the head keeps Detected.
		head.material = s.device.specialMaterials.detectedHeadMaterial;
		Host.Frame(Scenes.FrameTime);
		Press(s);
		Assert.True(Host.RunUntil(() => Materials(s.enemies[0])[1] == "Hided", 8f));
		Assert.Equal(new[] { "Detected", "Hided", "Hided" }, Materials(s.enemies[0]));
		Assert.Equal(new[] { "Hided", "Hided", "Hided" }, Materials(s.enemies[1]));
	}

	[Fact]
	public void TheScanLinesSweepAcrossAndTheBackgroundTurnsAtItsEnds()
	{
		Scenes.GameScene s = Scenes.Game(0f);
		GameSpecialDeviceEffect effect = s.device.noiseEffect;
		effect.On();
		Host.Frame(Scenes.FrameTime);
		effect.AnimateLines();
		Assert.True(s.lines.activeSelf);
		// AnimateLines starts the upper line at 434. Within half a second both lines meet near the
		// middle. They then cross until the upper line is below -400 and the lower above 400, and
		// the lines hide.
		Assert.Equal(434f, effect.upperLine.localPosition.y);
		Host.RunUntil(() => false, 0.5f);
		Assert.InRange(effect.upperLine.localPosition.y, -20f, 20f);
		Assert.InRange(effect.lowerLine.localPosition.y, -20f, 20f);
		Host.RunUntil(() => !s.lines.activeSelf, 1f);
		Assert.True(effect.upperLine.localPosition.y < -400f && effect.lowerLine.localPosition.y > 400f);
		// The background sinks to -450 and turns upward, then climbs to 0 and turns down again.
		Host.RunUntil(() => effect.background.localPosition.y <= -450f, 5f);
		float bottom = effect.background.localPosition.y;
		Host.Frame(Scenes.FrameTime);
		Assert.True(effect.background.localPosition.y > bottom);
		Host.RunUntil(() => effect.background.localPosition.y >= 0f, 5f);
		Host.Frame(Scenes.FrameTime);
		Assert.True(effect.background.localPosition.y < 0f);
		effect.Off();
		Assert.False(effect.gameObject.activeSelf);
		// Off hides the effect and sets the upper line back to 389.
		Assert.Equal(389f, effect.upperLine.localPosition.y);
	}
}
