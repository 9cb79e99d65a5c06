/*
 * Runs an interactive viewer scene. Start collects the camera's post-effect components and the
 * cube's original shader, applies every sky, activates the first scene object, builds four 1x1
 * solid textures and caches each mesh's material textures. Update reads keys and two-finger
 * touches: it swaps the cube to a fullbright shader showing a map file from the project folder,
 * cycles skies and flips the shared flags. OnGUI draws a bottom bar and an optional advanced panel
 * whose controls write those same fields, and FixedUpdate copies them onto the camera, the
 * spinning sky and the effect components. A screenshot requested in the panel is taken in
 * LateUpdate.
 */
using UnityEngine;
using System.IO;

public class FullDemo : MonoBehaviour {
	
	// sky light settings are normally in the lightmapper wizard panel, but here they're abstracted as separate skybox+light objects, dynamically swappable
	public Sky[] skies;	

	// Scene Objects
	public GameObject[] objects;
	/// <summary>
	/// Index into objects of the one active object; setObject deactivates the object at this index
	/// before moving it, so it must stay a valid index.
	/// </summary>
	private int currentObject;

	/// <summary>
	/// The cube's shader captured in Start; ResetShader puts it back after ShowFullbright replaces
	/// it.
	/// </summary>
	private Shader _shader;
	
	// cube params
	private GameObject cube;

	// app params
	private int currentSky;

	/// <summary>
	/// Mirrors the "Wire" toggle; OnGUI compares old and new values so setWireframe runs only on a
	/// change.
	/// </summary>
	private bool wireframe;
	/// <summary>
	/// Mirrors the "Flat" toggle; a change calls setUntextured with the new value.
	/// </summary>
	private bool lambert;
	/// <summary>
	/// True while the cube has its original shader (ResetShader sets it, ShowFullbright clears it);
	/// setUntextured refreshes and fills the texture cache only while it is true.
	/// </summary>
	private bool shaderToggled = true;

	Color backgroundColor;
	
	/// <summary>
	/// Renderers whose _MainTex, _SpecTex, _GlossTex and _Illum slots are cached by LoadTextures
	/// and swapped by setUntextured.
	/// </summary>
	public Renderer[] meshes;
	/// <summary>
	/// Renderers whose _EmissionLM is driven by setGlow.
	/// </summary>
	public Renderer[] glowMeshes;
	/// <summary>
	/// Renderers whose _SpecInt is driven by setGlow.
	/// </summary>
	public Renderer[] specGlowMeshes;
	public bool showGUI = true;
	/// <summary>
	/// Read by every sky setter; flipped by Tab, by the "Sky" toggle and, inverted, by the
	/// "Backdrop" toggle.
	/// </summary>
	private bool showSky = true;
	private bool showDiffuse = true;
	private bool showSpecular = true;
	private bool showPostEffects = true;
	
	/// <summary>
	/// Linear exposure. The bottom-bar slider works on its square root, so the slider range 0..2
	/// covers 0..4, while the touch gesture clamps to 0.01..10.
	/// </summary>
	private float exposure = 1.0f;
	
	/// <summary>
	/// setGlow writes 12 times this value to _EmissionLM and the value itself to _SpecInt.
	/// </summary>
	private float glow = 0.5f;
	
	/// <summary>
	/// Parallel to meshes: slot i holds the original texture of meshes[i], or null when its
	/// material lacks that property until setUntextured fills it.
	/// </summary>
	private Texture[] diffTextures;
	private Texture[] specTextures;
	private Texture[] glossTextures;
	private Texture[] glowTextures;
	
	/// <summary>
	/// One-pixel solid textures made in Start: 0.85 grey, 0.5 grey, black with zero alpha, and
	/// opaque white.
	/// </summary>
	private Texture2D greyTex;
	private Texture2D midGreyTex;
	private Texture2D blackTex;
	private Texture2D whiteTex;
	
	public Texture2D helpTex;
	private bool spinning = true;
	Color helpColor = new Color(1,1,1,0);

	/// <summary>
	/// Euler rotation in degrees per second around Y, scaled by the fixed step; with a 0.02 s step
	/// the sky turns 0.12 degrees per FixedUpdate.
	/// </summary>
	private Vector3 angularVel = new Vector3(0, 6, 0);
	
	/// <summary>
	/// Background colour channels set by the R/G/B sliders and copied to the camera on every
	/// FixedUpdate.
	/// </summary>
	private float backgroundR = 0.239f;
	private float backgroundG = 0.259f;
	private float backgroundB = 0.271f;
	
	// gui params
	
	public GUISkin skin;
	
	//AntialiasingAsPostEffect
	private bool showAdvancedGUI;
	private AntialiasingAsPostEffect antialiasing;
	/// <summary>
	/// Camera field of view in degrees; the panel slider limits it to 30..55.
	/// </summary>
	private float fov = 43.2f;
	private bool antialiasingToggle = false;
	
	//ContrastEnhance
	private ContrastEnhance contrastenhance;
	private bool contrastenhanceToggle = true;
	private float sharpenAmount = 0.5f;
	
	//DepthOfFieldScatter
	private DepthOfFieldScatter depthOfFieldScatter;
	private float aperture = 31.2f;
	private float focalLength = 1.7f;
	private float focalSize= 2.0f;
	private bool depthOfFieldScatterToggle = false;
	
	//Bloom (and Lens Flares)
	private Bloom bloom;
	private bool bloomToggle = true;
	private float bloomIntensity = 0.5f;
	/// <summary>
	/// Slider range is 3..4 and FixedUpdate passes 4 minus this value to Bloom, so the default 3.35
	/// gives a threshold of 0.65 and raising the slider lowers the threshold.
	/// </summary>
	private float bloomThreshold = 3.35f;
	
	//Vignetting (and ChromaticAberration)
	private Vignetting vignetting;
	private float darkness = 1.85f;
	private float aberration = 2.7f;
	private bool vignettingToggle = false;
	
	//NoiseEffect
	private NoiseEffect noiseEffect;
	/// <summary>
	/// Used for both the minimum and maximum grain intensity; the slider range is 0..0.125.
	/// </summary>
	private float noiseLevel = 0.03f;
	private bool noiseEffectToggle = false;
	
	// textures
	public Texture guiBackground;
	public Texture advancedGuiBackground;
	public Texture advancedGuiTab;
	
	/// <summary>
	/// Kept between captures so ScreenShotName continues from the last number it used.
	/// </summary>
	private int screenshotCount;
	
	/// <summary>
	/// Raw text from the panel fields; TakeScreenShot parses these and skips the capture unless
	/// both are positive integers.
	/// </summary>
	private string screenShotWidth = "1920";
	private string screenShotHeight = "1200";
	/// <summary>
	/// Set by the panel button and cleared by LateUpdate after one capture.
	/// </summary>
	private bool screenShot;
		
	/// <summary>
	/// True gives monochrome grain of size 1, false colour grain of size 2.
	/// </summary>
	private bool nikon = true;
	
	private FreeCamera freeCamera;
	
	/// <summary>
	/// showPostEffects as it was before a suspend key went down; restored on key up.
	/// </summary>
	private bool showPostEffectsMemory;
	/// <summary>
	/// Set while a suspend key is held, so a second key down does not overwrite the saved state.
	/// </summary>
	private bool postEffectsSuspended;

	//mesh0
	bool showMesh0 = true;
	//mesh1
	bool showMesh1 = false;
	
	/// <summary>
	/// Setup order matters: the effect components and the cube must be found before FixedUpdate and
	/// the fullbright code use them, and the solid textures must exist before setUntextured can
	/// fill cache slots with them.
	/// </summary>
	void Start() {
		
		setDiffuse(true);
		setSpecular(true);

		// effects
		antialiasing = camera.GetComponent("AntialiasingAsPostEffect") as AntialiasingAsPostEffect;
        contrastenhance = camera.GetComponent("ContrastEnhance") as ContrastEnhance;
        depthOfFieldScatter = camera.GetComponent("DepthOfFieldScatter") as DepthOfFieldScatter;
        bloom = camera.GetComponent("Bloom") as Bloom;
		vignetting = camera.GetComponent("Vignetting") as Vignetting;
		noiseEffect = camera.GetComponent("NoiseEffect") as NoiseEffect;
		
		// in-scene objects
		cube = GameObject.Find("Cube");
		_shader = cube.renderer.material.shader;
		
		currentSky = 0;
		
		// Applies every sky, walking backwards so index 0 is applied last and currentSky ends at
		// 0.
		for (int i = skies.Length-1; i >= 0; i--) {
			setSky(i);
		}		
		
		currentObject = 0;
		
		// After all are hidden, setObject(0) deactivates index 0 again and then activates it,
		// leaving only the first object visible; objects must not be empty.
		for (int i = 0; i < objects.Length; i++) {
			objects[i].SetActive(false);
		}
		
		setObject(0);

		// texture prep		
		
		greyTex = new Texture2D(1, 1);
		Color gray = new Color(0.85f, 0.85f, 0.85f, 1.0f);
		Color[] cols = greyTex.GetPixels();
		for (int i = 0;i < cols.Length;++i) {
			cols[i] = gray;
		}
		greyTex.SetPixels(cols);
		greyTex.Apply(true);
		
		midGreyTex = new Texture2D(1, 1);
		cols = midGreyTex.GetPixels();
		Color midgray = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		for (int i = 0;i < cols.Length;i++)
		{
			cols[i] = midgray;
		}
		midGreyTex.SetPixels(cols);
		midGreyTex.Apply(true);
		
		blackTex = new Texture2D(1, 1);
		cols = blackTex.GetPixels();
		Color black = new Color(0f, 0f, 0f, 0f);
		for (int i = 0;i < cols.Length;++i) {
			cols[i] = black;
		}
		blackTex.SetPixels(cols);
		blackTex.Apply(true);
		
		whiteTex = new Texture2D(1, 1);
		cols = whiteTex.GetPixels();
		Color white = new Color(1f, 1f, 1f, 1f);
		for (int i = 0;i < cols.Length;++i) {
			cols[i] = white;
		}
		whiteTex.SetPixels(cols);
		whiteTex.Apply(true);
		
		// Runs after the solid textures exist and while the cube still has its original shader.
		LoadTextures();
		
		// get post-effect and debug settings
		setWireframe(false);
		setGlow(glow);
		
		setExposures(1.1f); // 1st person view similar to human eye; see true color values
		
		backgroundColor = new Color(backgroundR, backgroundG, backgroundB, 1);
		
		freeCamera = GetComponent<FreeCamera>();

	}
	
	/// <summary>
	/// Rebuilds all four caches from the current materials, replacing any defaults setUntextured
	/// filled in earlier; a slot stays null when the material lacks that property.
	/// </summary>
	void LoadTextures() {
		if(meshes != null) {
			diffTextures = new Texture[meshes.Length];
			specTextures = new Texture[meshes.Length];
			glossTextures = new Texture[meshes.Length];
			glowTextures = new Texture[meshes.Length];
			
			for(int i = 0; i < meshes.Length; i++) {
				if(meshes[i].material.HasProperty("_MainTex")) {
					diffTextures[i] = meshes[i].material.GetTexture("_MainTex");
				}
				if(meshes[i].material.HasProperty("_SpecTex")) {
					specTextures[i] = meshes[i].material.GetTexture("_SpecTex");
				}
				if(meshes[i].material.HasProperty("_GlossTex")) {
					glossTextures[i] = meshes[i].material.GetTexture("_GlossTex");
				}
				if(meshes[i].material.HasProperty("_Illum")) {
					glowTextures[i] = meshes[i].material.GetTexture("_Illum");
				}
			}
		}
	}
	
	/// <summary>
	/// Sets diffIntensity on every live sky to 1 or 0, then reapplies the active sky with the
	/// current backdrop flag.
	/// </summary>
	void setDiffuse(bool yes) {
		showDiffuse = yes;
		
		for (int i = 0; i < skies.Length; i++) {
			if (skies[i]) {
				skies[i].diffIntensity = yes ? 1.0f : 0.0f;
			}
		}
		Sky.activeSky.ShowSkybox(showSky);
		Sky.activeSky.Apply();
	}
	
	/// <summary>
	/// Same pattern as setDiffuse, for specIntensity.
	/// </summary>
	void setSpecular(bool yes) {
		showSpecular = yes;
		
		for (int i = 0; i < skies.Length; i++) {
			if (skies[i]) {
				skies[i].specIntensity = yes ? 1.0f : 0.0f;
			}
		}
		Sky.activeSky.ShowSkybox(showSky);
		Sky.activeSky.Apply();
	}

	/// <summary>
	/// Stores the exposure, copies it to every live sky, then reapplies the active sky.
	/// </summary>
	void setExposures (float val) {
		exposure = val;
		for (int i = 0; i < skies.Length; i++) {
			if (skies[i]) {
				skies[i].camExposure = val;
			}
		}
		Sky.activeSky.ShowSkybox(showSky);
		Sky.activeSky.Apply();
	}

	
	/// <summary>
	/// Applies only the chosen sky; index must be within skies.
	/// </summary>
	void setSky(int index) {
		currentSky = index;
		
		skies[currentSky].ShowSkybox(showSky);
		skies[currentSky].Apply();
	}
	
	/// <summary>
	/// Both static flags are always set together.
	/// </summary>
	void setWireframe(bool yes) {
		Wireframe.calculate = yes;
		Wireframe.showWireframes = yes;
	}
	
	/// <summary>
	/// Hides the "Sky Menu" object by scaling it to zero and shows it by restoring its fixed scale.
	/// </summary>
	void toggleSkySwabs(bool yes) {
		GameObject skyMenu = GameObject.Find ("Sky Menu");
		if (yes) {
			skyMenu.transform.localScale = new Vector3 (0.01678001f, 0.01678001f, 0.01678001f);
		} else {
			skyMenu.transform.localScale = new Vector3 (0.0f, 0.0f, 0.0f);
		}
	}
	
	/// <summary>
	/// Turning Flat on gives every mesh grey diffuse, black specular, mid-grey gloss and black
	/// glow, after caching the originals; turning it off puts back each non-null cached texture.
	/// </summary>
	void setUntextured(bool yes) {
		if (meshes != null) {
			if(yes && shaderToggled) {
				LoadTextures();
			}
			for(int i = 0; i < meshes.Length; i++) {
				if(yes) {

					// An empty slot gets a default so turning Flat off still assigns something: a
					// mesh lacking _SpecTex ends up with whiteTex in _SpecTex afterwards.
					if(!diffTextures[i] && shaderToggled) {
						diffTextures[i] = blackTex;
					}
					meshes[i].material.SetTexture("_MainTex", greyTex);

					if(!specTextures[i]&& shaderToggled) {
						specTextures[i] = whiteTex;
					}
					meshes[i].material.SetTexture("_SpecTex", blackTex);

					if(!glossTextures[i] && shaderToggled) {
						glossTextures[i] = midGreyTex;
					}
					meshes[i].material.SetTexture("_GlossTex", midGreyTex);

					if(!glowTextures[i] && shaderToggled) {
						glowTextures[i] = blackTex;
					}
					meshes[i].material.SetTexture("_Illum", blackTex);
				}
				else {
					// Null slots are skipped, so any property left unfilled keeps the flat
					// texture.
					if(diffTextures[i]) {
						meshes[i].material.SetTexture("_MainTex", diffTextures[i]);
					}
					if(specTextures[i]) {
						meshes[i].material.SetTexture("_SpecTex", specTextures[i]);
					}
					if(glossTextures[i]) {
						meshes[i].material.SetTexture("_GlossTex", glossTextures[i]);
					}
					if(glowTextures[i]) {
						meshes[i].material.SetTexture("_Illum", glowTextures[i]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Example: glow 0.5 gives _EmissionLM 6 and _SpecInt 0.5; materials without the property are
	/// skipped.
	/// </summary>
	void setGlow(float val) {
		glow = val;
		if(glowMeshes != null) {
			for(int i = 0; i < glowMeshes.Length; i++) {
				Material material = glowMeshes[i].material;
				if(material.HasProperty("_EmissionLM")) {
					material.SetFloat("_EmissionLM", 12.0f * glow);
				}
			}
		}
		if(specGlowMeshes != null) {
			for(int i = 0; i < specGlowMeshes.Length; i++) {
				Material material = specGlowMeshes[i].material;
				if(material.HasProperty("_SpecInt")) {
					material.SetFloat("_SpecInt", glow);
				}
			}
		}
	}
	
	/// <summary>
	/// Deactivates the current object before switching, so at most one object tracked here is
	/// active.
	/// </summary>
	void setObject(int index) {
		objects[currentObject].SetActive(false);
		currentObject = index;
		objects[currentObject].SetActive(true);
	}
	
	void Update() {		
		
		// While any of these keys is held, post effects are suspended and the combined color map
		// is shown point-filtered. The previous post-effect state is saved so the key-up branch
		// can restore it. A key pressed while another is held keeps the state the first one saved.
		if(Input.GetKeyDown(KeyCode.Q) || Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.G) || Input.GetKeyDown(KeyCode.B) || Input.GetKeyDown(KeyCode.H)) {
			if(!postEffectsSuspended)
				showPostEffectsMemory = showPostEffects;
			postEffectsSuspended = true;
			showPostEffects = false;
			ShowFullbright("_color.png", true);
		}
		else if(Input.GetKeyDown(KeyCode.Alpha1)) {
			ShowFullbright("_d.jpg", false);
		}
		else if(Input.GetKeyDown(KeyCode.Alpha2)) {
			ShowFullbright("_s.jpg", false);
		}
		else if(Input.GetKeyDown(KeyCode.Alpha3)) {
			ShowFullbright("_g.jpg", false);
		}
		else if(Input.GetKeyDown(KeyCode.Alpha4)) {
			ShowFullbright("_n.jpg", false);
		}
		else if(Input.GetKeyDown(KeyCode.Alpha5)) {
			ResetShader();
		}
		else if(Input.GetKeyUp(KeyCode.Q) || Input.GetKeyUp(KeyCode.D) || Input.GetKeyUp(KeyCode.S) || Input.GetKeyUp(KeyCode.G) || Input.GetKeyUp(KeyCode.B) || Input.GetKeyUp(KeyCode.H)) {
			showPostEffects = showPostEffectsMemory;
			postEffectsSuspended = false;
			ResetShader();
		}
		else if(Input.GetKeyDown(KeyCode.F)) {
			freeCamera.Focus();
		}

		// R toggles the sky rotation applied in FixedUpdate.
		if (Input.GetKeyDown(KeyCode.R)) {
			spinning =! spinning;
		}
	
		if (Input.GetKeyDown(KeyCode.Tab)) {
			showSky =! showSky;
		}
		
		if (skies.Length > 0) {
			// Adding the length before subtracting keeps the index non-negative: with 3 skies at
			// index 0, Left gives 1 and Right gives (0+3-1)%3 = 2.
			if(Input.GetKeyDown(KeyCode.LeftArrow)) {
				setSky((currentSky + 1) % skies.Length);
			}
			
			if(Input.GetKeyDown(KeyCode.RightArrow)) {
				setSky((currentSky + skies.Length - 1) % skies.Length);
			}
		}

		if (Input.GetKeyDown("space")) {
			showGUI =! showGUI;
			toggleSkySwabs (showGUI);
		}
	
		// Two-finger horizontal pinch changes exposure. Deltas are swapped so deltaTouch0 belongs
		// to the left finger, making spreading positive: left -10 and right +10 give delta 20, so
		// exposure rises by 0.05.
		if (Input.multiTouchEnabled && Input.touchCount == 2) {
			float touchX0 = Input.GetTouch(0).position.x;
			float touchX1 = Input.GetTouch(1).position.x;
			
			float deltaTouch0 = Input.GetTouch(0).deltaPosition.x;
			float deltaTouch1 = Input.GetTouch(1).deltaPosition.x;
			
			if (deltaTouch0 != 0 && deltaTouch1 != 0) {
				if (touchX0 > touchX1) {
					float temp = deltaTouch0;
					deltaTouch0 = deltaTouch1;
					deltaTouch1 = temp;
				}
				float delta = deltaTouch1 - deltaTouch0;
				
				setExposures(Mathf.Clamp(exposure + delta * 0.0025f, 0.01f, 10.0f));
			}
		}
		
		// Mouse coordinates start at the bottom left, so the first test covers the bottom bar and
		// the second covers the advanced panel below the top edge (height 800 gives y between 376
		// and 790); the free camera is disabled while the pointer is over either.
		if ((Input.mousePosition.y < 54 && Input.mousePosition.y > 16 && Input.mousePosition.x < 204 && Input.mousePosition.x > 8 && showGUI) || 
			(Input.mousePosition.y < camera.pixelRect.height-10 && Input.mousePosition.y > camera.pixelRect.height - 424 && Input.mousePosition.x < 214 && Input.mousePosition.x > 8 && showAdvancedGUI && showGUI)) {
			freeCamera.enabled = false;
		}
		else {
			freeCamera.enabled = true;
		}
	}

	
	/// <summary>
	/// Pushes every setting on every fixed step whether or not it changed, so GUI edits take effect
	/// within one step.
	/// </summary>
	void FixedUpdate() {
		
		if(spinning) {
			Sky.activeSky.transform.Rotate(angularVel * Time.fixedDeltaTime);
		}
		
		backgroundColor.r = backgroundR;
		backgroundColor.g = backgroundG;
		backgroundColor.b = backgroundB;
		camera.backgroundColor = backgroundColor;
		camera.fieldOfView = fov;
		
		// When off, all six effects are disabled, but their parameters keep their last values for
		// when they come back on.
		if (showPostEffects) {
					
			antialiasing.enabled = antialiasingToggle;
			
			contrastenhance.enabled = contrastenhanceToggle;				
			contrastenhance.intensity = sharpenAmount;
			
			depthOfFieldScatter.enabled = depthOfFieldScatterToggle;
			depthOfFieldScatter.aperture = aperture;
			depthOfFieldScatter.focalLength = focalLength;
			depthOfFieldScatter.focalSize = focalSize;
			
			bloom.enabled = bloomToggle;
			bloom.bloomIntensity = bloomIntensity;
			bloom.bloomThreshhold = 4.0f - bloomThreshold;
			
			vignetting.enabled = vignettingToggle;
			vignetting.intensity = darkness;
			vignetting.chromaticAberration = aberration;
			
			noiseEffect.enabled = noiseEffectToggle;
			// A single value sets both grain intensity bounds, so the grain strength is fixed.
			noiseEffect.grainIntensityMax = noiseEffect.grainIntensityMin = noiseLevel;
			noiseEffect.monochrome = nikon;
			noiseEffect.grainSize = (nikon ? 1 : 2);
		}
		else {
			antialiasing.enabled = false;
			noiseEffect.enabled = false;
			vignetting.enabled = false;
			bloom.enabled = false;
			depthOfFieldScatter.enabled = false;
			contrastenhance.enabled = false;
		}
	}

	
	void LateUpdate() {
		// this seems to be the only way to capture a screenshot after after camera has rendered
		if(screenShot) {
			TakeScreenShot();
			screenShot = false;
		}
	}
	
	/// <summary>
	/// Immediate-mode GUI: each control returns its new value and is assigned back to the field it
	/// shows. GUI coordinates start at the top left, so rect.y = height - 58 places the bar near
	/// the bottom.
	/// </summary>
	void OnGUI() {
		GUI.skin = skin;
		
		Rect rect = camera.pixelRect;
		rect.y = rect.height-58;
		rect.height = 64;
		
		Rect guiRect = new Rect(0, 16, 212, 400);
		
		GUI.color = Color.white;
		

		
		if(showGUI) {
			// main gui
			
			if (showAdvancedGUI) {
				GUI.DrawTexture(guiRect, advancedGuiBackground, ScaleMode.StretchToFill, true, 0);
				
				guiRect.x = 10;
				guiRect.y = 10;
				guiRect.width -= 20;
				guiRect.height = 12;
							
				// Five buttons share the inset width: (212 - 20) / 5 = 38.4 pixels each.
				float width = guiRect.width / 5;
	
				Rect buttonRect = guiRect;
				buttonRect.width = width;
				buttonRect.height = 16;
				
				if(GUI.Button(buttonRect, "All")) {
					ResetShader();		
				}
				buttonRect.x += width;
				
				if(GUI.Button(buttonRect, "D")) {
					ShowFullbright("_d.jpg", false);
				}
				buttonRect.x += width;
			
				if(GUI.Button(buttonRect, "S")) {
					ShowFullbright("_s.jpg", false);
				}
				buttonRect.x += width;
			
				if(GUI.Button(buttonRect, "G")) {
					ShowFullbright("_g.jpg", false);
				}
				buttonRect.x += width;
			
				if(GUI.Button(buttonRect, "N")) {
					ShowFullbright("_n.jpg", false);
				}
				buttonRect.x += width;
				
				guiRect.y += 24;
	
				// Labels take 8 pixels and sliders start 4 pixels to their right, stepping down 12
				// pixels per row.
				Rect labelRect = guiRect;
				labelRect.width = 8;
				
				Rect sliderRect = guiRect;
				sliderRect.x = sliderRect.x + labelRect.width + 4;
				sliderRect.width = sliderRect.width - labelRect.width - 4;
				
				Rect centeringRect = labelRect;
				centeringRect.x -= 4;
				centeringRect.width = 150;
				centeringRect.height = 16;
				centeringRect.y -= 6;
				centeringRect.x += 64;
				// The solid backdrop is the inverse of "Sky" in the bottom bar, so it is displayed
				// and stored inverted.
				showSky = !GUI.Toggle(centeringRect, !showSky, "Backdrop");
				labelRect.y += 16;
				sliderRect.y += 16;
				centeringRect.x -= 64;
				
				GUI.Label(labelRect, "R");
				labelRect.y += 12;
				backgroundR = GUI.HorizontalSlider(sliderRect, backgroundR, 0.0f, 1.0f);
				sliderRect.y += 12;
				
				GUI.Label(labelRect, "G");
				labelRect.y += 12;
				backgroundG = GUI.HorizontalSlider(sliderRect, backgroundG, 0.0f, 1.0f);
				sliderRect.y += 12;
				
				GUI.Label(labelRect, "B");
				labelRect.y += 12;
				backgroundB = GUI.HorizontalSlider(sliderRect, backgroundB, 0.0f, 1.0f);
				
				centeringRect.y = labelRect.y+4;
				
				labelRect.width = 68;
				
				Rect labelRect2 = labelRect;
				labelRect2.width = 83;
				labelRect2.height = 16;
				
				// Each control row is placed 4 to 8 pixels below the running centeringRect
				// position.
				float rowY = centeringRect.y + 4;
				
				sliderRect.y = rowY;
				labelRect.y = rowY;
				
				GUI.Label(labelRect, "Field Of View");
				fov = GUI.HorizontalSlider(new Rect(90, labelRect.y, 112, 12), fov, 30, 55);
				
				centeringRect.y += 20;
				
				// From here labels are 68 wide and shifted 14 right, and sliders start 86 pixels
				// further right and lose that width.
				labelRect.x += 14;
				sliderRect.x += labelRect.width + 18;
				sliderRect.width -= labelRect.width + 18;
				
				centeringRect.x += 28;
				showPostEffects = GUI.Toggle(centeringRect, showPostEffects, "Run DSLR Simulation");
	
				centeringRect.y += 20;
				centeringRect.x -= 28;
	
				
				antialiasingToggle = GUI.Toggle(centeringRect, antialiasingToggle, "Edge Super Smoothing");
				
				centeringRect.y += 20;
				
				contrastenhanceToggle = GUI.Toggle(centeringRect, contrastenhanceToggle, "RAW Sharpen");
				centeringRect.y += 14;
				
				rowY = centeringRect.y + 8;
				
				sliderRect.y = rowY;
				labelRect.y = rowY;

				GUI.Label(labelRect, "Amount");
				sharpenAmount = GUI.HorizontalSlider(sliderRect, sharpenAmount, 0.0f, 1.0f);

				// depth of field
				
				centeringRect.y += 20;
				
				depthOfFieldScatterToggle = GUI.Toggle(centeringRect, depthOfFieldScatterToggle, "Depth Of Field");
				
				centeringRect.y += 12;
				
				rowY = centeringRect.y + 8;
				
				sliderRect.y = rowY;
				labelRect.y = rowY;
				
				GUI.Label(labelRect, "Aperture");
				aperture = GUI.HorizontalSlider(sliderRect, aperture, 25, 50);
				
				centeringRect.y += 12;
				
				rowY = centeringRect.y + 8;
				
				sliderRect.y = rowY;
				labelRect.y = rowY;
				
				GUI.Label(labelRect, "Focal Length");
				focalLength = GUI.HorizontalSlider(sliderRect, focalLength, 0, 10);
				
				centeringRect.y += 12;
				
				rowY = centeringRect.y + 8;
				
				sliderRect.y = rowY;
				labelRect.y = rowY;
				
				GUI.Label(labelRect, "Focal Size");
				focalSize = GUI.HorizontalSlider(sliderRect, focalSize, 0, 2);
				
				// bloom
				
				centeringRect.y += 20;
				
				bloomToggle = GUI.Toggle(centeringRect, bloomToggle, "Sensor Blooming");
				
				centeringRect.y += 12;
				
				rowY = centeringRect.y + 8;
				
				sliderRect.y = rowY;
				labelRect.y = rowY;
				
				GUI.Label(labelRect, "Overexposure");
				bloomIntensity = GUI.HorizontalSlider(sliderRect, bloomIntensity, 0, 1);
				
				centeringRect.y += 12;
				
				rowY = centeringRect.y + 8;
				
				sliderRect.y = rowY;
				labelRect.y = rowY;
				
				GUI.Label(labelRect, "CCD Sensitity");
				bloomThreshold = GUI.HorizontalSlider(sliderRect, bloomThreshold, 3, 4);
				
				// vignetting and CA
				
				centeringRect.y += 20;
				
				vignettingToggle = GUI.Toggle(centeringRect, vignettingToggle, "Optical Vignetting");
				
				centeringRect.y += 12;
				
				rowY = centeringRect.y + 8;
				
				sliderRect.y = rowY;
				labelRect.y = rowY;
				
				GUI.Label(labelRect, "Darkness");
				darkness = GUI.HorizontalSlider(sliderRect, darkness, 0, 4);
				
				centeringRect.y += 12;
				
				rowY = centeringRect.y + 8;
				
				sliderRect.y = rowY;
				labelRect.y = rowY;
				
				GUI.Label(labelRect, "Aberration");
				aberration = GUI.HorizontalSlider(sliderRect, aberration, 0, 4);
				
				// CCD NOISE
				
				centeringRect.y += 20;
				
				noiseEffectToggle = GUI.Toggle(centeringRect, noiseEffectToggle, "CCD Noise");
				
				centeringRect.y += 14;
				
				rowY = centeringRect.y + 8;
				
				sliderRect.y = rowY;
				labelRect.y = rowY;
				
				GUI.Label(labelRect, "ISO Level");
				noiseLevel = GUI.HorizontalSlider(sliderRect, noiseLevel, 0, 0.125f);
				
				labelRect2.y = labelRect.y + 8;
				labelRect2.x = labelRect.x;
				
				// Two toggles over one flag act as a radio pair: the Canon toggle shows and stores
				// the negation, so exactly one is ticked.
				nikon = GUI.Toggle (labelRect2, nikon, "Nikon CCD");
				labelRect2.x += labelRect2.width;
				nikon = !GUI.Toggle (labelRect2, !nikon, "Canon CCD");
				
				labelRect2.height = 16;
				labelRect2.width = 90;
				labelRect2.y += 24;
				// Any text is accepted here; TakeScreenShot validates it.
				screenShotWidth = GUI.TextField(new Rect(10, labelRect2.y+4, 85, 16), screenShotWidth);
				GUI.Label (new Rect(102,labelRect2.y+5, 16,16),"x");
				screenShotHeight = GUI.TextField(new Rect (117, labelRect2.y+4, 85, 16), screenShotHeight);
				if(GUI.Button(new Rect(10, labelRect2.y+24, 192, 16), "Save Screenshot to Desktop")) {
					screenShot = true;
				}
			}
			
			GUI.DrawTexture(new Rect(0,camera.pixelRect.height-73,69,15), advancedGuiTab, ScaleMode.ScaleToFit, true, 0);
			
			GUI.DrawTexture(new Rect(0, camera.pixelRect.height-60, 213, 52), guiBackground, ScaleMode.ScaleToFit, true, 0);
			
			Rect rect2 = rect;
			
			rect2.x = 10;
			rect2.y += 3;
			rect2.height = 20;
			rect2.width = 40;
			
			// The tab sits 20 pixels above the bottom bar and opens the advanced panel.
			showAdvancedGUI = GUI.Toggle(new Rect(-2,rect2.y-20,69,17), showAdvancedGUI, "More...");
			
			// Comparing with the previous value calls setWireframe only when the user flips the
			// toggle.
			bool prev = wireframe;
			wireframe = GUI.Toggle(rect2, wireframe, "Wire");
			if(prev != wireframe) {
				setWireframe(wireframe);
			}
			
			prev = lambert;
			rect2.x += rect2.width + 10;
			lambert = GUI.Toggle(rect2, lambert, "Flat");
			if(prev != lambert) {
				setUntextured(lambert);
			}
			
			rect2.x += rect2.width + 10;
			showSky = GUI.Toggle(rect2, showSky, "Sky");
			
			rect2.x += rect2.width + 10;
			spinning = GUI.Toggle(rect2, spinning, "Spin");
			
			Rect rect3 = rect2;
			
			rect3.x = 12;
			rect3.y += 24;
			rect3.height = 20;
			rect3.width = 130;
			
			GUI.Label(rect3, "Exposure");
			rect3.x += 64;
			// The slider works in square-root space: exposure 1.1 shows as about 1.05, and slider
			// 2 gives exposure 4. setExposures runs on every GUI pass, reapplying the active sky
			// each time.
			float sqrtRange = Mathf.Sqrt(exposure);
			sqrtRange = GUI.HorizontalSlider(rect3, sqrtRange, 0.0f, 2.0f);
			exposure = sqrtRange * sqrtRange;
			
			setExposures(exposure);
			
		}
		

		
	}
	
	/// <summary>
	/// Restores the original shader, releases assets no longer referenced, such as maps loaded by
	/// SetMap, and marks the original shader active again.
	/// </summary>
	void ResetShader() {
		cube.renderer.material.shader = _shader;
		Resources.UnloadUnusedAssets();
		shaderToggled = true;
	}
	
	/// <summary>
	/// Scans only the top level of the project folder for the first file whose lowercased name ends
	/// with searchKey, so "rock_d.jpg" matches "_d.jpg"; the first match follows Directory.GetFiles
	/// order. With no path or no match the cube is left unchanged.
	/// </summary>
	void ShowFullbright(string searchKey, bool nearestNeighbor) {
		string loc = string.Empty;
		string projectPath = GetProjectPath();
		if(projectPath != string.Empty && projectPath != null) {
			string[] files = Directory.GetFiles(projectPath);
			foreach(string s in files) {
				string path = Path.GetFullPath(s);
				string fileName = Path.GetFileName(path).ToLower();
				if(fileName.EndsWith(searchKey)) {
					loc = path;
					break;
				}
			}
			if(loc != string.Empty && loc != null) {
				// The map arrives later through the coroutine, so the fullbright shader shows
				// without it for at least a frame.
				cube.renderer.material.shader = Shader.Find("fullbrightcolor");
				StartCoroutine(SetMap(loc, "_Color", nearestNeighbor));
				shaderToggled = false;
			}
		}
	}
	
	/// <summary>
	/// Reads the first line of a file three folders above Application.dataPath; ReadLine returns
	/// null for an empty file, which ShowFullbright checks, while StreamReader throws if the file
	/// is absent.
	/// </summary>
	string GetProjectPath() {
		TextReader tr = new StreamReader(Path.GetFullPath(Path.GetFullPath(Application.dataPath+"/../../../") + "/script/scriptruntime/currentProject.dat"));
		string s = tr.ReadLine();
		tr.Close();
		return s;
	}
	
	/// <summary>
	/// Waits until WWW finishes loading the file URL, then assigns its texture to the cube material
	/// under mapKey; point filtering is applied only when requested.
	/// </summary>
	public System.Collections.IEnumerator SetMap(string path, string mapKey, bool nearestNeighbor)
	{
	    if (path != null)
	    {
	        WWW www =  new WWW("file://"+path);
	        yield return www;
	        Texture2D map = www.texture;
			if(nearestNeighbor) {
				map.filterMode = FilterMode.Point;
			}
			map.anisoLevel = 9;
	        cube.renderer.material.SetTexture(mapKey, map);
	    }
    }

	/// <summary>
	/// Increments the counter until a free name appears; numbers below 10 get one leading zero, so
	/// 9 gives screen09.png and 10 gives screen10.png.
	/// </summary>
	string ScreenShotName() {
		string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
		string strPath;
		do {
			screenshotCount++;
			string padding = (screenshotCount < 10 ? "0" : string.Empty);
			strPath = desktopPath + "/screen" + padding + screenshotCount + ".png";
		} while(File.Exists(strPath));
		return strPath;
	}	

	/// <summary>
	/// Renders the camera once into an offscreen target of the requested size, reads it back and
	/// writes a PNG, then restores the previous target and renders again. Antialiasing forced on
	/// here is reset to its toggle by the next FixedUpdate.
	/// </summary>
	void TakeScreenShot() {
		int width;
		int height;
		if (!int.TryParse(screenShotWidth, out width) || !int.TryParse(screenShotHeight, out height) || width <= 0 || height <= 0)
			return;
		bool prevShowGui = showGUI;
		if (prevShowGui) 
			toggleSkySwabs (false);
		antialiasing.enabled = true;
		RenderTexture prev = camera.targetTexture;
		// The 24 requests a depth buffer, needed for the scene to render with correct occlusion.
		RenderTexture rt = new RenderTexture(width, height, 24);
		camera.targetTexture = rt;
		Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
		camera.Render();
		// ReadPixels copies from the active render texture, so rt must be made active first.
		RenderTexture.active = rt;
		screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		camera.targetTexture = null;
		RenderTexture.active = null;
		Destroy(rt);
		byte[] bytes = screenShot.EncodeToPNG();
		Destroy(screenShot);
		string filename = ScreenShotName();
		System.IO.File.WriteAllBytes(filename, bytes);
		camera.targetTexture = prev;
		camera.Render();
		if (prevShowGui)
			toggleSkySwabs (true);
	}
}
