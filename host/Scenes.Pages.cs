// The story pages: one builder for all 37 pages. Each page has its navigation (eBookSystem with the page-turn meshes and
// clips, and the arrows), its SceneContainer with the page's StoryScene subclass, its cameras and its text.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void RegisterPages()
		{
			List<string> pages = Settings.StoryPages();
			for (int i = 0; i < pages.Count; i++)
			{
				string scene = pages[i];
				string prev = i > 0 ? pages[i - 1] : "";
				string next = i + 1 < pages.Count ? pages[i + 1] : "";
				Engine.Scenes[scene] = delegate { Page(scene, prev, next); };
			}
		}

		// What each page holds beyond the common layout: its objects, tap targets and inspector fields.
		static readonly Dictionary<string, Action<StoryScene>> PageSetups = new Dictionary<string, Action<StoryScene>>
		{
			{ "Scene1_1", delegate(StoryScene p)
				{
					Scene1_1 s = (Scene1_1)p;
					s.locutionNames = new string[0];
					s.logoReadAndRace = Build.Shown("LogoReadAndRace", p.gameObject);
					Sound(s.logoReadAndRace, "Story/Sounds/logo_read_and_race", 2f);
				} },
		};

		// A sound on an object, played by the page's code.
		static AudioSource Sound(GameObject go, string clip, float length)
		{
			AudioSource a = go.AddComponent<AudioSource>();
			a.playOnAwake = false;
			a.clip = Clip(clip, length);
			return a;
		}

		// The page's class: Scene4_2 for "Scene4_2" (Scene18_1 and Scene18_2 live in Scene_18.cs).
		static Type PageClass(string scene)
		{
			return typeof(StoryScene).Assembly.GetType(scene);
		}

		static void Page(string scene, string prev, string next)
		{
			string key = "SCENE_" + scene.Substring(5);
			Camera main = MainCamera(12.5f);
			main.cullingMask &= ~(1 << Build.Layer("Gui"));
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
			Action<StoryScene> setup;
			if (PageSetups.TryGetValue(scene, out setup)) setup(page);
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
