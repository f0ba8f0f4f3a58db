/*
 * Runs a timed special vision mode on the scope. The hide button, or Space with mouse input,
 * toggles it. A SwitchPower coroutine fades a black screen, strips lightmaps, light probes, skybox
 * and cloud renderers, and swaps ground shaders for no-lightmap variants. It then recolours
 * non-teammate enemies with detected or hidden materials, pulse by pulse, until the battery time
 * is spent. Awake and Start cache the original shaders, materials and lighting, and the power-off
 * branch restores them. Once Start has run, state moves off → poweron → on → poweroff → off, and
 * only the coroutine sets on and off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(GameScopeControl))]
public class GameSpecialDevice : MonoBehaviour
{
	/// <summary>
	/// Seconds of use since the last Reset; it grows only while state is on, so fade phases cost no
	/// battery.
	/// </summary>
	public float			workedtime = 0f;
	public States			state = States.off;

	public GameActionButtons	actionButtons;
	public tk2dCamera			guicamera;
	public BlackScreen			blackScreen;
	public GameObject			gunLights;
	public GameSpawnPoints		spawnPoints;
	public SpecialMaterials		specialMaterials;
	public tk2dTextMesh			counterMesh;
	public GameSpecialDeviceEffect	noiseEffect;
	public Color				normalColor;
	public Color				specialColor;

	public Renderer				clouds;
	public Renderer				cloudsAlpha;
	public Renderer				mountains;
	
	/// <summary>
	/// Scene lighting captured in Start before any change, written back by the power-off branch.
	/// </summary>
	private	LightmapData[]		lightmaps;
	private LightProbes			lightprobes;
	private Material			skybox;
	/// <summary>
	/// Set once the low-time warning has played, so it is not restarted every frame.
	/// </summary>
	private bool				vision_finish = false;
	private Behaviour			flareLayer;
	private SpecialButton specialButton;

	/// <summary>
	/// Total usable seconds, overwritten in Start and Reset with helmet battery plus weapon
	/// ir_bonus; a value of 0 hides the button.
	/// </summary>
	public float worktime = 25f;
	/// <summary>
	/// Seconds between scan pulses, taken from the helmet; Update clamps it to at least 0.1 while
	/// on.
	/// </summary>
	public float proctime = 3f;
	/// <summary>
	/// Length of each black-screen fade; powering on waits twice this before state becomes on.
	/// </summary>
	public float switchTime = 1f;

	public GameObject			freeScope;

	/// <summary>
	/// staticShaders[i] holds the original shader of staticRenderers[i]; restoring by index depends
	/// on both staying in the same order.
	/// </summary>
	private GameObject[]		staticObjects;
	private Shader[]			staticShaders;
	private List<Renderer>		staticRenderers = new List<Renderer>();

	private Shader	noLmShaderBumped;
	private Shader	noLmShaderDiffuse;
	private Shader	noLmShaderAlpha;
	private Shader	noLmShaderAlphaQ2;
	private Shader	noLmShaderTerrain;

	/// <summary>
	/// Default materials are read from the enemy prefab in Awake and used to undo the scan; the
	/// detected and hided materials are applied during pulses.
	/// </summary>
	[Serializable]
	public class SpecialMaterials {
		public Material		defBodyMaterial;
		public Material		defHeadMaterial;
		public Material		detectedBodyMaterial;
		public Material		detectedHeadMaterial;
		public Material 	defWeaponMaterial;
		public Material     hidedMaterial;
	}

	public enum States	{	off,
							poweron,
							on,
							poweroff	}

	/// <summary>
	/// Refills the budget from the currently active helmet and weapon. For example, battery 20 and
	/// ir_bonus 5 give worktime 25 and a counter of "25". It uses specialButton, so it must run
	/// after Start.
	/// </summary>
	public void Reset(){
		worktime		= Helmets.GetActiveHelmet ().attributes.battery + Weapons.GetActiveWeapon().ir_bonus;
		proctime		= Helmets.GetActiveHelmet ().attributes.frequencyTech;
		workedtime = 0f;
		vision_finish = false;
		counterMesh.text = Mathf.Ceil (worktime - workedtime).ToString();
		if (worktime == 0)
		{
			specialButton.gameObject.SetActive (false);
		}
		specialButton.SetMask (worktime, workedtime);
	}


	void Awake(){
		// Only Ground-tagged objects that have a Renderer are collected for shader swapping.
		staticObjects	= GameObject.FindGameObjectsWithTag( "Ground" );
		for(int i = 0; i < staticObjects.Length; i++ ) {
			if( staticObjects[i].GetComponent<Renderer>() != null ) {
				staticRenderers.Add( staticObjects[i].GetComponent<Renderer>() );
			}
		}
		staticShaders = new Shader[staticRenderers.Count];
		// The shaders are captured here, before any swap, so power-off can put back the exact
		// originals.
		for (int i = 0; i < staticRenderers.Count; i++)
			staticShaders [i] = staticRenderers [i].material.shader;

		noLmShaderBumped	= Shader.Find( "Mobile/Bumped_Diffuse_nolightmap" );
		noLmShaderDiffuse	= Shader.Find( "Mobile/Diffuse_nolightmap" );
		noLmShaderAlpha		= Shader.Find( "Mobile/SA_TransparentDiffuse_nolightmap" );
		noLmShaderAlphaQ2	= Shader.Find( "Mobile/SA_TransparentDiffuse_Q2_nolightmap" );
		noLmShaderTerrain	= Shader.Find( "Mobile/SA_Layered_Terrain_nolightmap" );

		// The flare layer is found by type name on the scope's main camera and disabled while
		// vision is on.
		flareLayer = GetComponent<GameScopeControl>().mainCamera.GetComponent("FlareLayer") as Behaviour;
		// The scene's ambient light replaces any inspector value, so power-off restores the
		// scene's own colour.
		normalColor = RenderSettings.ambientLight;

		// The clouds field gates all three sky renderers, so cloudsAlpha and mountains are assumed
		// set whenever clouds is.
		if (clouds != null) {
			clouds.material.SetFloat("_AMultiplier", 1f);
			cloudsAlpha.material.SetFloat("_AMultiplier", 1f);
			mountains.material.SetFloat("_AMultiplier", 1f);
			mountains.material.renderQueue = 2970;
		}

		// Walks the enemy stand prefab and records its shared materials by tag as the defaults
		// that power-off puts back.
		DankoKozar.Unity.Utils.GameObjectUtil.IterateChildren( EnemyCharacter.enemy.standPrefab, delegate( GameObject go ) {
			if( go.GetComponent<SkinnedMeshRenderer>() != null ) {
				SkinnedMeshRenderer renderer = go.GetComponent<SkinnedMeshRenderer>();
				if( go.tag == "EnemyMeshBody" ) { 
					specialMaterials.defBodyMaterial = renderer.sharedMaterial;
				}
				if( go.gameObject.tag == "EnemyMeshHead" ) {
					specialMaterials.defHeadMaterial = renderer.sharedMaterial;
				}
			}

			if( go.GetComponent<MeshRenderer>() != null ) {
				MeshRenderer renderer = go.GetComponent<MeshRenderer>();
				if( go.gameObject.tag == "EnemyMeshWeapon" ) {
					specialMaterials.defWeaponMaterial = renderer.sharedMaterial;
				}
			}
		}, true );
	}

	void Start () {
		worktime	= Helmets.GetActiveHelmet ().attributes.battery + Weapons.GetActiveWeapon().ir_bonus;
		proctime	= Helmets.GetActiveHelmet ().attributes.frequencyTech;

		actionButtons.hideButton.OnDown += OnSpecialButtonDown;

		// Cached before any toggle can null these settings.
		lightmaps	= LightmapSettings.lightmaps;
		lightprobes	= LightmapSettings.lightProbes;
		skybox		= RenderSettings.skybox;
		UpdateCounter();

		specialButton = actionButtons.hideButton.GetComponent<SpecialButton>();
		// With no battery time the button is hidden, and IsAllowWorking also blocks On.
		if (worktime == 0)
		{
			specialButton.gameObject.SetActive (false);
		}
		specialButton.SetMask(worktime, workedtime);
	}

	/// <summary>
	/// Static, so the three-second throttle on server updates is shared by every instance.
	/// </summary>
	private static long last_sent_time = 0;

	void Update () {
		// The button mask is only redrawn once use has begun and while the button is visible.
		if (worktime > 0f && workedtime > 0f && specialButton.gameObject.activeSelf)
			specialButton.SetMask (worktime, workedtime);
		if (worktime == 0f)
			specialButton.gameObject.SetActive (false);

		// GetKeyDown fires once per press of Space, so a held key does not switch again when the
		// switch has finished.
		if (SniperArena.inputType == SniperArena.InputType.mouse &&
			tk2dUIManager.Instance.InputEnabled &&
			Input.GetKeyDown(KeyCode.Space))
			OnSpecialButtonDown();
		
		if( state == States.on ) {
			// The noise sweep is capped at the pulse interval, so the line animation never runs
			// longer than the wait between pulses.
			if( proctime < 0.1 ) {
				proctime = 0.1f;
			}
			if( proctime < noiseEffect.speedtime ) {
				noiseEffect.speedtime = proctime;
			}

			workedtime	+= Time.deltaTime;

			// Off stops the running SwitchPower and starts the power-off sequence.
			if( !IsAllowWorking() ) {
				Off(); 
			}

			UpdateCounter();

			// Gives a warning sound once when under 5 s remain. Reset() clears the flag, so it
			// plays once per Reset().
			if (!vision_finish && worktime - workedtime < 5) {
				Sounds.game.PlaySoundLoop ("vision_finish", 1f);
				vision_finish = true;
			}

			long curr_time = Util.GetUTCUnixTimeSecs();
			// Sends at most once per three wall-clock seconds; 7.2 worked seconds are sent as 8.
			if (curr_time - last_sent_time >= 3) {
				SocketServerLink.Instance.SendIRWorkTime ((int)Math.Ceiling(workedtime));
				last_sent_time = curr_time;
			}
		}
	}

	/// <summary>
	/// True while some time remains; a zero budget is never allowed.
	/// </summary>
	bool IsAllowWorking() {
		if( (worktime - workedtime) <= 0 ) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Presses during poweron or poweroff are ignored.
	/// </summary>
	void OnSpecialButtonDown() {
		if( state == States.off ) 
		{
			On();
		} else if( state == States.on ) { 
			Off();
		}
	}

	public void UpdateCounter() {
		// Ceil makes 24.3 remaining seconds show as 25, and the counter reads 0 only when the time
		// is fully spent.
		counterMesh.text = Mathf.Ceil(worktime - workedtime).ToString();
		counterMesh.Commit();
	}

	private void On() {
		// Starting is allowed only from off and with time left.
		if( state == States.off && IsAllowWorking() ) {
			state = States.poweron;
			StartCoroutine( "SwitchPower", true );
		}
	}

	/// <summary>
	/// Off can cut a power-on sequence short, because StopCoroutine by name stops the coroutine
	/// started by name in On.
	/// </summary>
	public void Off(){
		if( state == States.on || state == States.poweron ) {
			StopCoroutine( "SwitchPower" );
			state = States.poweroff;
			StartCoroutine( "SwitchPower", false );
			Sounds.game.StopSound("vision_scan");
			Sounds.game.StopSound("vision_finish");
		}
	}
		

	/// <summary>
	/// Both directions start by fading the black screen in over switchTime, so the scene change
	/// happens while the view is covered.
	/// </summary>
	IEnumerator SwitchPower( bool isOn ){
		blackScreen.showhideSpeed	= switchTime;
		// Puts the black screen one z unit below the noise effect.
		blackScreen.transform.localPosition = new Vector3( blackScreen.transform.localPosition.x,
			blackScreen.transform.localPosition.y, noiseEffect.transform.localPosition.z - 1);
		blackScreen.showFlag		= true;

		yield return new WaitForSeconds( switchTime );
		if( isOn ) {

			flareLayer.enabled = false;
			Sounds.game.PlaySound( "vision_activate" );
			Sounds.game.PlaySoundLoop( "vision_scan", 1f );
			// With lightmaps, probes and skybox removed, the ambient light set to specialColor
			// gives the flat vision look.
			LightmapSettings.lightmaps	= null;
			LightmapSettings.lightProbes= null;
			RenderSettings.skybox		= null;
			RenderSettings.ambientLight	= specialColor;


			// Only the five listed shader names are replaced; renderers with any other shader keep
			// theirs.
			foreach(Renderer rend in staticRenderers) {
				if (rend.material.shader.name == "Mobile/Bumped Diffuse") {
					rend.material.shader = noLmShaderBumped;
				}
				if (rend.material.shader.name == "Mobile/Diffuse") {
					rend.material.shader = noLmShaderDiffuse;
				}
				if (rend.material.shader.name == "Mobile/SA_TransparentDiffuse") {
					rend.material.shader = noLmShaderAlpha;
				}
				if (rend.material.shader.name == "Mobile/SA_TransparentDiffuse_Q2") {
					rend.material.shader = noLmShaderAlphaQ2;
				}
				if (rend.material.shader.name == "Mobile/SA_Layered_Terrain") {
					rend.material.shader = noLmShaderTerrain;
				}
			}

			if (clouds != null) {
				mountains.enabled = false;
				clouds.enabled = false;
				cloudsAlpha.enabled = false;
			}

			gunLights.SetActive(false);

			noiseEffect.On();

			blackScreen.hideFlag	= true;
			yield return new WaitForSeconds( switchTime );

			// freeScope is hidden only if the scope is currently in use.
			if (GetComponent<GameScopeControl>().InScope()) {
				freeScope.SetActive(false);
			}

			state			= States.on;
			// Each pulse waits proctime, starts the line sweep, and waits half the sweep before
			// recolouring. With proctime 3 and speedtime 1, a pulse comes about every 3.5 seconds.
			while( IsAllowWorking() ) {
				yield return new WaitForSeconds( proctime );

				noiseEffect.AnimateLines();

				yield return new WaitForSeconds( noiseEffect.speedtime / 2 );

				foreach( GameEnemy enemy in spawnPoints.GetEnemies() ) {
					// Team 0 or a different team counts as an enemy, so teammates are never
					// revealed.
					if (enemy.team == 0 || enemy.team != SAUser.my_team) {
						// One roll per enemy per pulse, so all its parts agree. With integer
						// arguments the roll is 0–99, so a hideChance of 30 hides on 0–30 and
						// reveals on 31–99.
						float chance = UnityEngine.Random.Range (0, 100);

						SkinnedMeshRenderer[] meshParts = enemy.GetComponentsInChildren<SkinnedMeshRenderer>();
						foreach( SkinnedMeshRenderer mesh in meshParts ) {
							if( mesh.tag == "EnemyMeshHead" && chance > enemy.hideChance) {
								mesh.material = specialMaterials.detectedHeadMaterial;
							}
							if( mesh.tag == "EnemyMeshBody" && chance > enemy.hideChance) {
								mesh.material = specialMaterials.detectedBodyMaterial;
							}
							// Parts whose shared material is already a detected material are not
							// given the hidden material.
							if (chance <= enemy.hideChance && 
								mesh.sharedMaterial != specialMaterials.detectedHeadMaterial &&
								mesh.sharedMaterial != specialMaterials.detectedBodyMaterial)
								mesh.material = specialMaterials.hidedMaterial;
						}

						MeshRenderer[] meshWeaponParts = enemy.GetComponentsInChildren<MeshRenderer>();
						foreach( MeshRenderer mesh in meshWeaponParts ) {
							if( mesh.tag == "EnemyMeshWeapon" ) {
								if ( chance > enemy.hideChance) { 
									// Weapons take the head's detected material.
									mesh.material = specialMaterials.detectedHeadMaterial;
								}
								if (chance <= enemy.hideChance && mesh.sharedMaterial != specialMaterials.detectedHeadMaterial)
									mesh.material = specialMaterials.hidedMaterial;
							}
						}
					}
				}
			}
			// Reached when the time runs out inside the loop, which starts the power-off sequence.
			Off();

		} else {

			// Two separate try blocks let the render reset run even if the sound, effect or
			// lighting restore throws; failures are only traced.
			try { 
				Sounds.game.PlaySound( "vision_deactivate" );
				noiseEffect.Off();
				LightmapSettings.lightmaps	= lightmaps;
				LightmapSettings.lightProbes= lightprobes;
				RenderSettings.skybox		= skybox;
			} catch (System.Exception) { LogCallback.Instance.Trace ("SwitchPower 1", string.Empty); } 

			try { 
				RenderSettings.ambientLight	= normalColor;
				// Restored by index from the snapshot taken in Awake.
				for( int index = 0; index < staticRenderers.Count; index++ ) {
					staticRenderers[index].material.shader = staticShaders[index];
				}

				if (clouds != null) {
					mountains.enabled = true;
					clouds.enabled = true;
					cloudsAlpha.enabled = true;
				}
				
				gunLights.SetActive(true);

				flareLayer.enabled = true;

				// Only non-teammates were recoloured, so only they get their prefab defaults back.
				foreach( GameEnemy enemy in spawnPoints.GetEnemies() ) {
					if (enemy.team == 0 || enemy.team != SAUser.my_team) {
						SkinnedMeshRenderer[] meshParts = enemy.GetComponentsInChildren<SkinnedMeshRenderer>();
						foreach( SkinnedMeshRenderer mesh in meshParts ) {

							if( mesh.tag == "EnemyMeshHead" ) {
								mesh.material = specialMaterials.defHeadMaterial;
							}
							if( mesh.tag == "EnemyMeshBody" ) {
								mesh.material = specialMaterials.defBodyMaterial;
							}

						}

						MeshRenderer[] meshWeaponParts = enemy.GetComponentsInChildren<MeshRenderer>();
						foreach( MeshRenderer mesh in meshWeaponParts ) {

							if( mesh.tag == "EnemyMeshWeapon" ) {
								mesh.material = specialMaterials.defWeaponMaterial;
							}

						}
					}
				}

				blackScreen.hideFlag = true;
			} catch (System.Exception) { LogCallback.Instance.Trace ("SwitchPower 2", string.Empty); } 

			// Powering off also takes two switchTime fades, and presses are ignored until state
			// returns to off.
			yield return new WaitForSeconds( switchTime );

			state = States.off;

		}
	}
}
