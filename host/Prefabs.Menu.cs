// The menu's prefabs: the dialog window, the age gate and the info windows, on layer Menu in front of the menu camera; the
// credits' render camera; and the materials that mark a recorded page's thumbnail.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		static void RegisterMenu()
		{
			Engine.Assets["Menu/Prefabs/DialogWindow"] = DialogWindow;
			Engine.Assets["Menu/AgeGateWindow/Prefabs/AgeGateWindow"] = AgeGateWindow;
			Engine.Assets["Menu/Prefabs/Android/GuiAreaCreditsCamera_cn"] = delegate { return Scenes.GuiAreaCamera("GuiAreaCreditsCamera_cn", null, 1).gameObject; };
			Engine.Assets["Menu/Prefabs/Android/Submenu_Info_Android_HD"] = delegate { return InfoWindow("Submenu_Info_Android_HD", false); };
			Engine.Assets["Menu/Prefabs/Android/Submenu_Info_Android_SD"] = delegate { return InfoWindow("Submenu_Info_Android_SD", true); };
			foreach (string res in new string[] { "HD", "SD" })
				foreach (string name in new string[] { "page_thumb_off_record_" + res, "page_thumb_on_record_" + res })
					MarkedMaterial("Menu/Materials/" + name);
		}

		// A material that shows a texture of its own name.
		static void MarkedMaterial(string path)
		{
			Engine.Assets[path] = delegate
			{
				Material m = (Material)Engine.Placeholder(typeof(Material), path);
				m.mainTexture = (Texture2D)Engine.Placeholder(typeof(Texture2D), path);
				return m;
			};
		}

		static GameObject MenuRoot(string name, Vector3 position)
		{
			GameObject root = Build.Obj(name, null, position);
			root.layer = Build.Layer("Menu");
			return root;
		}

		// The modal dialog: its text, and OK, Cancel and Continue buttons with their labels.
		static UnityEngine.Object DialogWindow()
		{
			GameObject root = MenuRoot("DialogWindow", new Vector3(0f, 0f, -20f));
			root.AddComponent<ModalDialogWindow>();
			Build.Shown("Window", root);
			TextMesh text = Build.Text("Text", root, new Vector3(0f, 3f, -0.1f));
			text.gameObject.AddComponent<DynamicAsset>();
			string[] buttons = { "BtnOk", "BtnCancel", "BtnContinue" };
			string[] keys = { "BUTTON_OK", "CANCEL", "CONTINUE" };
			for (int i = 0; i < buttons.Length; i++)
			{
				float x = i == 1 ? -8f : i == 2 ? 8f : 0f;
				Build.Quad(buttons[i], root, new Vector3(x, -4f, -0.1f), new Vector3(10f, 4f, 1f)).AddComponent<GuiButton>();
				Build.Localized(buttons[i] + "Text", root, new Vector3(x, -4f, -0.2f)).keyText = keys[i];
			}
			return root;
		}

		// The age gate: three digits asked in words, the digits typed so far, ten digit buttons and a close button. A
		// background that takes the taps keeps them from the menu behind.
		static UnityEngine.Object AgeGateWindow()
		{
			GameObject root = MenuRoot("AgeGateWindow", new Vector3(0f, 0f, -30f));
			AgeGateController gate = root.AddComponent<AgeGateController>();
			AgeGateInputHandler input = root.AddComponent<AgeGateInputHandler>();
			Build.Quad("BackgroundWindow", root, Vector3.zero, new Vector3(56f, 40f, 1f));
			gate.txtInputRequest = Build.Text("TxtInputRequest", root, new Vector3(0f, 10f, -1f));
			gate.txtInput = Build.Text("TxtInput", root, new Vector3(0f, 3f, -1f));
			for (int i = 0; i < 10; i++)
				GateButton("Number_" + i, root, new Vector3(-22.5f + 5f * i, -6f, -1f), "OnNumericButtonPressed", true);
			input.closeButton = GateButton("CloseButton", root, new Vector3(24f, 16f, -1f), "OnCloseButttonPressed", false);
			return root;
		}

		static GuiButton GateButton(string name, GameObject root, Vector3 localPosition, string eventName, bool numeric)
		{
			GameObject go = Build.Quad(name, root, localPosition, new Vector3(4.5f, 4.5f, 1f));
			ButtonHandler handler = go.AddComponent<ButtonHandler>();
			handler.isNumericButton = numeric;
			handler.eventTarget = root;
			handler.eventName = eventName;
			return go.AddComponent<GuiButton>();
		}

		// The info window: help, credits and subscribe panes that show their areas' render textures. HD shows the three
		// side by side; SD shows one at a time, chosen by tabs, with a fourth of banners that link out (their pictures from
		// the Banners bundle) and an ad.
		static UnityEngine.Object InfoWindow(string name, bool sd)
		{
			GameObject root = MenuRoot(name, new Vector3(0f, -7f, 0f));
			GameObject window = Build.Quad("Submenu_Window", root, Vector3.zero, new Vector3(76f, 34f, 1f));
			string[] panes = { "Help", "Credits", "Subscribe" };
			for (int i = 0; i < panes.Length; i++)
			{
				Vector3 at = sd ? new Vector3(0f, -3f, -0.5f) : new Vector3(-25f + 25f * i, 0f, -0.5f);
				GameObject p = Build.Quad(panes[i], window, at, sd ? new Vector3(50f, 26f, 1f) : new Vector3(24f, 30f, 1f));
				p.AddComponent<GuiButton>();
				if (i < 2)
				{
					ScrollBar bar = Build.Shown("ScrollBar" + panes[i], p).AddComponent<ScrollBar>();
					bar.minY = -12f;
					bar.maxY = 12f;
				}
			}
			if (!sd) return root;
			string[] tabs = { "ButtonHelp", "ButtonCredits", "ButtonOtherApps", "ButtonSubscribe" };
			for (int i = 0; i < tabs.Length; i++)
				Build.Quad(tabs[i], window, new Vector3(-27f + 18f * i, 13f, -0.5f), new Vector3(16f, 5f, 1f));
			GameObject banners = Build.Obj("Banners", window, new Vector3(0f, -3f, -0.5f));
			for (int i = 1; i <= 3; i++)
			{
				GameObject banner = Build.Quad("Banner" + i, banners, new Vector3(-40f + 20f * i, 0f, 0f), new Vector3(16f, 20f, 1f));
				banner.AddComponent<LinkHolder>().link = "https://www.example.com/app" + i;
				SupportHD picture = banner.AddComponent<SupportHD>();
				picture.pathResourceSD = picture.pathResourceHD = "Menu/Textures/Banners/Banner" + i;
			}
			// Under them, the ad service's banner, which turns and changes every second.
			GameObject ad = Build.Shown("AdsBanner", banners);
			ad.transform.localPosition = new Vector3(0f, -12f, 0f);
			ad.AddComponent<AdsTimer>();
			return root;
		}
	}
}
