// The story pages: one builder for all 37 pages. Each page has its navigation (eBookSystem with the page-turn meshes and
// clips, and the arrows), its SceneContainer with the page's StoryScene subclass, its cameras and its text, and the
// objects of its own that the table below names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void RegisterPages()
		{
			List<string> pages = Settings.StoryPages;
			for (int i = 0; i < pages.Count; i++)
			{
				string scene = pages[i];
				string prev = i > 0 ? pages[i - 1] : "";
				string next = i + 1 < pages.Count ? pages[i + 1] : "";
				Engine.Scenes[scene] = delegate { Page(scene, prev, next); };
			}
		}

		// What each page holds beyond the common layout, one entry per object: "field[=Name] flags". The field is one of
		// the page class's inspector fields (a name the class lacks makes an object of that name only); "field[N]" makes
		// an array of N. "=Name" names the object; for a number field it is the value (a list for an array), for a prefab
		// field ("fx") the Resources path of each prefab. Flags: tap (a tap target on StoryTouchable, in the row where the
		// camera sees the page, and a tap hint), bg (a tap target over the whole page, behind the others), btn (the
		// activity button, bottom right, hidden until the page shows it), snd[:length] (an AudioSource with its clip),
		// off (inactive at start), anim:length (an Animation with one clip), timed (TimedAnimations over it), replay
		// (TimedPlayAnim plays it again every 2 to 5 s), shiny (a ReflectionController on its material), path (an
		// iTweenPath of that name). Fields left out are filled with plain objects.
		static readonly Dictionary<string, string> PageObjects = new Dictionary<string, string>
		{
			{ "Scene1_1", "locutionNames=; logoReadAndRace snd" },
			{ "Scene1_2", "Background_Higlights bg; highlights off; CommentatorA snd; CommentatorB snd; Crowd anim:1 replay" },
			{ "Scene2_1", "camino=Car_Camino tap snd; clutchgoneski=Car_Clutchgoneski tap snd; schnell=Car_Schnell tap snd" },
			{ "Scene2_2", "lightning=Car_Lighting tap snd shiny; francesco=Car_Francesco tap snd" },
			{ "Scene3_1", "touchTrack snd; Japan_Curve tap; Japan_Dirty tap; Japan_Straight tap; Italy_Curve tap; Italy_Dirty tap; "
				+ "Italy_Straight tap; London_Curve tap; London_Dirty tap; London_Straight tap" },
			{ "Scene4_1", "gasFilling=Gas_Filling tap snd:3; gasBell snd; accelerate snd; highlights off" },
			{ "Scene4_2", "movePupils=Move_Pupils tap; activityButton btn" },
			{ "Scene5_1", "Zoom_Cars tap; peelOut snd:4; redLights[4] off; startLights off; cars[3]; dummyCars[3]" },
			{ "Scene5_2", "zoomCars=Zoom_Cars tap snd:5; Cars[3]; DummyCars[3]" },
			{ "Scene5_3", "carSkidding=Car_Skidding tap snd; dustParticles=Story/Prefabs/Dust fx" },
			{ "Scene6_1", "blowout1=Blowout_1 tap snd; blowout2=Blowout_2 tap snd; engine snd; blowoutPrefab=Story/Prefabs/Blowout fx" },
			{ "Scene7_1", "zoomCars=Zoom_Cars tap snd" },
			{ "Scene7_2", "braking=Braking tap snd; francescoZoom snd" },
			{ "Scene8_1", "Fireworks bg; activityButton btn; initialFireworks[3]; delayTimeInitialFrameworks=1,2.5,4; "
				+ "fireworksParticles=Story/Prefabs/FireworksRed,Story/Prefabs/FireworksGold fx" },
			{ "Scene9_1", "zoomCars=Car_Zoom tap snd; PathZoom path" },
			{ "Scene10_1", "carPosition1=Car_Pos1 tap snd; carPosition2=Car_Pos2 tap snd; carPosition3=Car_Pos3 tap snd; "
				+ "carPosition4=Car_Pos4 tap snd; carPosition5=Car_Pos5 tap snd" },
			{ "Scene10_2", "zoomCars=Car_Zoom tap snd; PathZoom path" },
			{ "Scene11_1", "zoomLightning=Car_Zoom_Lightning tap; zoomFrancesco=Car_Zoom_Francesco tap; PathZoomLightning path; PathZoomFrancesco path" },
			{ "Scene12_1", "zoomFrancesco=Car_Zoom_Francesco tap snd; zoomLightning snd; activityButton btn; carsRevving[3] snd; "
				+ "minRandomTimeRevving=3; maxRandomTimeRevving=6; PathZoom path" },
			{ "Scene13_1", "zoomCars=Zoom_Cars tap snd:4; FrancescoPath path" },
			{ "Scene14_1", "carCollision=Car_Collision tap snd; smokeParticles=Story/Prefabs/Smoke fx" },
			{ "Scene15_1", "zoomCar=Car_Zoom tap snd; passedCar=Car_Passed tap snd; victory snd" },
			{ "Scene16_1", "photoflashes=Photoflashes tap snd; activityButton btn" },
			{ "Scene17_1", "zoomCars=Car_Zoom tap snd" },
			{ "Scene18_1", "photoflashes=Photoflashes tap snd" },
			{ "Scene18_2", "zoomCars=Car_Zoom tap snd; PathZoom path" },
			{ "Scene19_1", "zoomLightning=Car_Zoom_Lightning tap snd; zoomMater=Car_Zoom_Mater tap snd" },
			{ "Scene19_2", "zoomCars=Zoom_Cars tap snd" },
			{ "Scene19_3", "zoomCars=Car_Zoom tap snd; rocket off snd" },
			{ "Scene20_1", "Car_Zoom tap" },
			{ "Scene20_2", "zoomCar=Car_KneelDown tap snd; suspensionCar snd" },
			{ "Scene20_3", "zoomCar=Car_Zoom tap snd; JewelsShine[3] off anim:0.5 timed; minRandomTimeShine=1; maxRandomTimeShine=3" },
			{ "Scene20_4", "zoomLightning=Car_Zoom_Lightning tap snd; zoomMate=Car_Zoom_Mate tap snd; activityButton btn" },
			{ "Scene21_1", "zoomCars=Zoom_Cars tap; lights off; tumbleWeedSmall off anim:3; tumbleWeedBig off anim:3; "
				+ "desertParticles=Story/Prefabs/DesertDust fx" },
			{ "Scene22_1", "zoomCars=Zoom_Cars tap snd" },
			{ "Scene23_1", "zoomLightning=Car_Zoom_Lightning tap snd; zoomFrancesco=Car_Zoom_Francesco tap snd" },
			{ "Scene24_1", "zoomCars=Zoom_Cars tap snd; shine off; activityButton btn" },
		};

		// The camera paths that pages ask iTweenPath for: from the resting camera in to the cars and back.
		static readonly Dictionary<string, Vector3[]> Paths = new Dictionary<string, Vector3[]>
		{
			{ "PathZoom", new Vector3[] { new Vector3(0f, 1.378802f, -75.49476f), new Vector3(1f, 0f, -62f), new Vector3(0f, 1.378802f, -75.49476f) } },
			{ "PathZoomLightning", new Vector3[] { new Vector3(0f, 1.378802f, -75.49476f), new Vector3(-4f, -1f, -60f), new Vector3(0f, 1.378802f, -75.49476f) } },
			{ "PathZoomFrancesco", new Vector3[] { new Vector3(0f, 1.378802f, -75.49476f), new Vector3(4f, -1f, -60f), new Vector3(0f, 1.378802f, -75.49476f) } },
			{ "FrancescoPath", new Vector3[] { new Vector3(0f, -5f, 0f), new Vector3(8f, -3f, 0f), new Vector3(16f, -1f, 0f) } },
		};

		// The page's class: Scene4_2 for "Scene4_2".
		static Type PageClass(string scene)
		{
			return typeof(StoryScene).Assembly.GetType(scene);
		}

		static void Page(string scene, string prev, string next)
		{
			string key = "SCENE_" + scene.Substring(5);
			// The page camera rests back from the page, where the pages' zooms return it; FitCamera gives it the field of
			// view for the screen's shape.
			Camera main = MainCamera(12.5f);
			main.cullingMask &= ~(1 << Build.Layer("Gui"));
			main.orthographic = false;
			FitCamera fit = main.gameObject.AddComponent<FitCamera>();
			fit.FitScreen = true;
			fit.Perspective = true;
			main.transform.position = new Vector3(0f, 1.378802f, -75.49476f);
			Build.Camera("Text Camera", null, true, 12.5f, 1 << Build.Layer("StoryText"), 1f);
			Build.Camera("TextHighlightCamera", null, true, 12.5f, 1 << Build.Layer("StoryTextHighlight"), 2f);
			GameObject container = Build.Obj("SceneContainer");
			GameObject sheet = Build.Obj("Sheet Margin - Current -", container);
			GameObject inner = Build.Obj("Scene", sheet);
			GameObject paragraph = Build.Obj("Text Paragraph", inner, new Vector3(0f, 10.5f, 0f));
			paragraph.AddComponent<TextParagraph>().sceneText = key;
			Build.Quad("LeftMargin", paragraph, new Vector3(-15f, 0f, 0f), Vector3.one).GetComponent<Collider>().enabled = false;
			Build.Quad("RightMargin", paragraph, new Vector3(15f, 0f, 0f), Vector3.one).GetComponent<Collider>().enabled = false;
			TextMesh text = Build.Text("Text", paragraph, Vector3.zero);
			text.gameObject.layer = Build.Layer("StoryText");
			text.gameObject.AddComponent<LocalizableText>().keyText = key;
			GameObject background = Build.Shown("TextBackground", container);
			background.AddComponent<TextBackground>().sceneText = key;
			GameObject hand = Build.Shown("HandSwipe", container);
			hand.SetActive(false);

			GameObject voice = Build.Obj("Locution", container);
			AudioSource locution = voice.AddComponent<AudioSource>();
			locution.playOnAwake = false;

			StoryScene page = (StoryScene)container.AddComponent(PageClass(scene));
			page.locution = locution;
			page.texts = new GameObject[] { text.gameObject };
			page.locutionNames = new string[] { scene };
			page.handSwipe = hand;
			page.touchHighlight = (GameObject)Resources.Load("Story/Prefabs/TouchHighlight");
			foreach (string field in new string[] { "cameraZoomed", "mainCamera" })
			{
				FieldInfo f = page.GetType().GetField(field);
				if (f != null) f.SetValue(page, f.FieldType == typeof(Camera) ? (object)main : main.gameObject);
			}
			PageFill(page, PageObjects[scene]);
			if (scene == "Scene5_1")
			{
				// Each car's lights, which the car's tween switches on.
				Scene5_1 s = (Scene5_1)page;
				s.carLights = new GameObject[s.cars.Length];
				for (int i = 0; i < s.cars.Length; i++)
				{
					s.carLights[i] = Build.Shown("CarLights", s.cars[i]);
					s.carLights[i].SetActive(false);
				}
			}
			else if (scene == "Scene24_1")
			{
				// The end page's second text, at the left edge where the last text moves.
				TextMesh second = Build.Text("Text Left", paragraph, new Vector3(-12f, 0f, 0f));
				second.gameObject.layer = text.gameObject.layer;
				second.gameObject.AddComponent<LocalizableText>().keyText = key;
				page.texts = new GameObject[] { text.gameObject, second.gameObject };
			}
			Build.Fill(page);

			GameObject nav = Build.Obj("Navigation");
			eBookSystem book = nav.AddComponent<eBookSystem>();
			book.previousScene = prev;
			book.nextScene = next;
			book.sceneContainer = container;
			GameObject pages = Build.Obj("Pages", nav);
			Animation flip = pages.AddComponent<Animation>();
			flip.playAutomatically = false;
			flip.clips.Add(Build.Clip("page_next", 1f));
			flip.clips.Add(Build.Clip("page_previous", 1f));
			book.pagesContainer = pages;
			book.currentPage = Build.Shown("CurrentPage", pages);
			book.nextPage = Build.Shown("NextPage", pages);
			pages.SetActiveRecursively(false);
			book.leftArrow = Arrow("LeftArrow", nav, 0.05f);
			book.rightArrow = Arrow("RightArrow", nav, 0.95f);
			book.leftArrow.gameObject.active = prev != "";
			book.rightArrow.gameObject.active = next != "";
		}

		// Builds the page's own objects from its table line and sets its fields to them.
		static void PageFill(StoryScene page, string spec)
		{
			string[] entries = spec.Split(';');
			List<string> taps = new List<string>();
			foreach (string entry in entries)
				if (Array.IndexOf(entry.Trim().Split(' '), "tap") >= 0) taps.Add(entry);
			List<Transform> hints = new List<Transform>();
			foreach (string entry in entries)
			{
				string[] words = entry.Trim().Split(' ');
				string head = words[0], value = null, field = head;
				int count = -1, eq = head.IndexOf('=');
				if (eq >= 0) { value = head.Substring(eq + 1); field = head.Substring(0, eq); }
				int br = field.IndexOf('[');
				if (br >= 0) { count = int.Parse(field.Substring(br + 1, field.Length - br - 2)); field = field.Substring(0, br); }
				FieldInfo f = page.GetType().GetField(field);
				Type t = f == null ? typeof(GameObject) : f.FieldType;
				Type element = t.IsArray ? t.GetElementType() : t;
				Array values;
				if (element == typeof(float) || element == typeof(string) || Array.IndexOf(words, "fx") >= 0)
				{
					string[] parts = value.Length == 0 ? new string[0] : value.Split(',');
					values = Array.CreateInstance(element, parts.Length);
					for (int i = 0; i < parts.Length; i++)
						values.SetValue(element == typeof(float) ? float.Parse(parts[i], CultureInfo.InvariantCulture)
							: element == typeof(string) ? (object)parts[i] : Resources.Load(parts[i]), i);
				}
				else
				{
					string name = value ?? field;
					int row = taps.IndexOf(entry);
					values = Array.CreateInstance(element, Math.Max(count, 1));
					for (int i = 0; i < values.Length; i++)
					{
						GameObject go = PageObject(page.gameObject, count < 0 ? name : name + i, words, row, taps.Count);
						if (row >= 0) hints.Add(go.transform);
						values.SetValue(element == typeof(GameObject) ? (object)go : element == typeof(Transform) ? go.transform : (object)go.GetComponent(element), i);
					}
				}
				if (f != null) f.SetValue(page, t.IsArray ? values : values.GetValue(0));
			}
			page.toucheableObjects = hints.ToArray();
		}

		// One object of a page's table: placed, sounded, animated and shown or hidden as its flags say.
		static GameObject PageObject(GameObject container, string name, string[] words, int row, int rowCount)
		{
			GameObject go;
			int touchable = Build.Layer("StoryTouchable");
			if (row >= 0)
			{
				float width = 24f / rowCount;
				go = Build.Quad(name, container, new Vector3(-12f + width * (row + 0.5f), -5f, 0f), new Vector3(Mathf.Min(width * 0.8f, 6f), 4f, 1f));
				go.layer = touchable;
			}
			else if (Array.IndexOf(words, "bg") >= 0)
			{
				go = Build.Quad(name, container, new Vector3(0f, 0f, 1f), new Vector3(32f, 24f, 1f));
				go.layer = touchable;
			}
			else if (Array.IndexOf(words, "btn") >= 0)
			{
				go = Build.Quad(name, container, new Vector3(13f, -9f, -1f), new Vector3(3f, 3f, 1f));
				go.layer = touchable;
				go.SetActive(false);
			}
			else if (Array.IndexOf(words, "path") >= 0)
			{
				go = Build.Obj(name, container);
				iTweenPath path = go.AddComponent<iTweenPath>();
				path.pathName = name;
				path.nodes = Paths[name];
			}
			else go = Build.Shown(name, container);
			foreach (string word in words)
			{
				string[] kv = word.Split(':');
				float length = kv.Length > 1 ? float.Parse(kv[1], CultureInfo.InvariantCulture) : 2f;
				if (kv[0] == "snd") Sound(go, "Story/Sounds/" + name, length);
				else if (kv[0] == "off") go.SetActive(false);
				else if (kv[0] == "anim")
				{
					Animation anim = go.AddComponent<Animation>();
					anim.playAutomatically = false;
					anim.clip = Build.Clip(name, length);
				}
				else if (kv[0] == "timed") go.AddComponent<TimedAnimations>().animations = new Animation[] { go.animation };
				else if (kv[0] == "replay")
				{
					TimedPlayAnim replay = go.AddComponent<TimedPlayAnim>();
					replay.minRandomTime = 2f;
					replay.maxRandomTime = 5f;
				}
				else if (kv[0] == "shiny")
				{
					ReflectionController shine = go.AddComponent<ReflectionController>();
					shine.srcRenderer = go.renderer;
					// It reflects the page's pictures (layer Default).
					shine.cameraCullMask = 1;
				}
			}
			return go;
		}

		// A sound on an object, played by the page's code.
		static AudioSource Sound(GameObject go, string clip, float length)
		{
			AudioSource a = go.AddComponent<AudioSource>();
			a.playOnAwake = false;
			a.clip = Clip(clip, length);
			return a;
		}

		// An arrow at the side of the screen, 96 pixels square.
		static GUITexture Arrow(string name, GameObject parent, float x)
		{
			GameObject go = Build.Obj(name, parent);
			go.transform.position = new Vector3(x, 0.5f, 0f);
			go.transform.localScale = Vector3.zero;
			GUITexture t = go.AddComponent<GUITexture>();
			t.pixelInset = new Rect(-48f, -48f, 96f, 96f);
			return t;
		}
	}
}
