// The scene registry: one builder per scene that a job passes through.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static void Register()
		{
			Engine.Scenes[Settings.FirstScene] = Start;
			Engine.Scenes["Installer"] = Installer;
			Engine.Scenes["Launch"] = Launch;
			Engine.Scenes["Cover"] = Cover;
			RegisterPages();
			Engine.Scenes["app_menu"] = AppMenu;
			RegisterGarage();
			RegisterRace();
		}

		// A main camera tagged MainCamera, orthographic, looking along +z at the scene.
		static Camera MainCamera(float size)
		{
			return MainCamera(true, size, ~(1 << Build.Layer("Menu") | 1 << Build.Layer("StoryText") | 1 << Build.Layer("StoryTextHighlight")));
		}
		static Camera MainCamera(bool orthographic, float size, int cullingMask)
		{
			Camera cam = Build.Camera("Main Camera", null, orthographic, size, cullingMask, 0f);
			cam.gameObject.tag = "MainCamera";
			cam.gameObject.AddComponent<AudioListener>();
			return cam;
		}

		// The car game's GUI camera, over the main camera: layer Gui.
		static Camera GuiCamera()
		{
			Camera cam = Build.Camera("Gui Camera", null, true, 160f, 1 << Build.Layer("Gui"), 5f);
			cam.clearFlags = CameraClearFlags.Depth;
			return cam;
		}

		// The first scene: InstallerLauncher sends the player on to the installer or straight to the start.
		static void Start()
		{
			Build.Obj("DetectLeaks");
			Build.Obj("InstallerLauncher").AddComponent<InstallerLauncher>();
		}

		// The installer: a message, an OK button that comes back as RECONNECT, a progress bar and its value.
		static void Installer()
		{
			Camera cam = MainCamera(5f);
			GameObject txt = Build.Obj("TxtDownloading", null, new Vector3(0.5f, 0.1f, 0f));
			txt.AddComponent<GUIText>();
			GameObject skin = Build.Obj("Skin");
			Build.Text("InstallMsg", skin, new Vector3(0f, 2f, 0f));
			GameObject ok = Build.Quad("BtnOk", skin, new Vector3(0f, -2f, 0f), new Vector3(3f, 1f, 1f));
			GuiButton btn = ok.AddComponent<GuiButton>();
			btn.guiCamera = cam;
			Build.Text("BtnTxt", ok, Vector3.zero);
			GameObject bar = Build.Obj("ProgressBar", skin, new Vector3(0f, -1f, 0f));
			bar.AddComponent<MeshRenderer>();
			Animation anim = bar.AddComponent<Animation>();
			anim.playAutomatically = false;
			anim.clips.Add(Build.Clip("idle", 1f));
			Build.Text("ProgressVal", skin, new Vector3(0f, -0.5f, 0f));
			Installer installer = Build.Obj("Installer").AddComponent<Installer>();
			installer.installFontBasePath = "Installer/install_font_";
			installer.videoName = "install.ogv";
			// The movie shown on a screen while the bundles download.
			GameObject screen = Build.Shown("Movie", null);
			screen.AddComponent<TestMobileTexture>();
			MobileMovieTexture movie = screen.GetComponent<MobileMovieTexture>();
			movie.Path = installer.videoName;
			movie.length = 1f;
		}

		// The logo, the camera zoom, the engine roar and the music that stays on for the book.
		static void Launch()
		{
			Camera cam = MainCamera(5f);
			cam.orthographic = false;
			GameObject logo = Build.Quad("Logo", null, new Vector3(0f, 0f, 0f), Vector3.one);
			GameObject roar = Build.Obj("EngineRoar");
			AudioSource roarSound = Sound(roar, "Launch/engine_roar", 2.5f);
			Launch launch = Build.Obj("Launch").AddComponent<Launch>();
			launch.cameraZoom = cam.gameObject;
			launch.launchObject = logo;
			launch.roar = roarSound;
			launch.backgroundMusic = Music();
		}

		static GameObject Music()
		{
			GameObject music = Build.Obj("BackgroundMusic");
			AudioSource source = music.AddComponent<AudioSource>();
			source.clip = Clip("Music/background_music", 120f);
			source.loop = true;
			return music;
		}

		// The cover: its narration, then the first page with the menu on top.
		static void Cover()
		{
			MainCamera(5f);
			Build.Quad("CoverPicture", null, Vector3.zero, new Vector3(20f, 15f, 1f));
			GameObject voice = Build.Obj("Locutor");
			AudioSource locutor = voice.AddComponent<AudioSource>();
			locutor.playOnAwake = false;
			Cover cover = Build.Obj("Cover").AddComponent<Cover>();
			cover.locutor = locutor;
		}

		// A silent clip of a length.
		internal static AudioClip Clip(string path, float length)
		{
			AudioClip c = (AudioClip)Engine.Placeholder(typeof(AudioClip), path);
			c.length = length;
			return c;
		}
	}
}
