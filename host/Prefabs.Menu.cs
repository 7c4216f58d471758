// The menu's prefabs: the dialog window, the info windows and their scrolling areas.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		static void RegisterMenu()
		{
			Engine.Assets["Menu/Prefabs/DialogWindow"] = DialogWindow;
			Engine.Assets["Menu/Prefabs/Android/GuiAreaCreditsCamera_cn"] = delegate { return Scenes.GuiAreaCamera("GuiAreaCreditsCamera_cn", null); };
			Engine.Assets["Menu/Prefabs/Android/Submenu_Info_Android_HD"] = delegate { return InfoWindow("Submenu_Info_Android_HD"); };
		}

		// The modal dialog: its text, and OK, Cancel and Continue buttons with their labels.
		static UnityEngine.Object DialogWindow()
		{
			GameObject root = Build.Obj("DialogWindow");
			root.AddComponent<ModalDialogWindow>();
			Build.Shown("Window", root);
			TextMesh text = Build.Text("Text", root, new Vector3(0f, 1f, -0.1f));
			text.gameObject.AddComponent<DynamicAsset>();
			foreach (string b in new string[] { "BtnOk", "BtnCancel", "BtnContinue" })
			{
				float x = b == "BtnCancel" ? -2f : b == "BtnContinue" ? 2f : 0f;
				Build.Quad(b, root, new Vector3(x, -1.5f, -0.1f), new Vector3(3f, 1f, 1f)).AddComponent<GuiButton>();
				TextMesh label = Build.Text(b + "Text", root, new Vector3(x, -1.5f, -0.2f));
				label.gameObject.AddComponent<LocalizableText>();
			}
			return root;
		}

		// The info window: help, credits and subscribe panes.
		static UnityEngine.Object InfoWindow(string name)
		{
			GameObject root = Build.Obj(name);
			root.layer = Build.Layer("Menu");
			GameObject window = Build.Obj("Submenu_Window", root);
			foreach (string pane in new string[] { "Help", "Credits", "Subscribe" })
			{
				GameObject p = Build.Quad(pane, window, Vector3.zero, new Vector3(10f, 6f, 1f));
				p.AddComponent<GuiButton>();
				if (pane != "Subscribe") Build.Shown("ScrollBar" + pane, p).AddComponent<ScrollBar>();
			}
			return root;
		}
	}
}
