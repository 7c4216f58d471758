// The race scenes, one per track, held by the "Race" bundle: one builder lays each track out from its description.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static readonly string[] RaceTracks = { "race_tko", "race_ita", "race_eng", "race_rs" };
		// Each track's centre line from the start line: its corner radius, then legs of a straight's length and the turn to
		// the right that ends it (degrees).
		static readonly float[][] TrackLegs = {
			new float[] { 40f, 0f, 360f },
			new float[] { 28f, 60f, 180f, 60f, 180f },
			new float[] { 22f, 50f, 90f, 20f, 90f, 50f, 90f, 20f, 90f },
			new float[] { 24f, 40f, 120f, 40f, 120f, 40f, 120f },
		};
		// The road's width, the waypoints' spacing, the lanes (one path each) and how far out the detour goes.
		const float RoadWidth = 30f, Spacing = 12f, DetourOut = 14f;
		static readonly float[] Lanes = { -3f, 3f };

		static void RegisterRace()
		{
			for (int i = 0; i < RaceTracks.Length; i++)
			{
				int n = i;
				Engine.Scenes[RaceTracks[n]] = delegate { Race(RaceTracks[n], TrackLegs[n]); };
			}
		}

		static float TrackLength(float[] legs)
		{
			float length = 0f;
			for (int i = 1; i < legs.Length; i += 2) length += legs[i] + legs[0] * legs[i + 1] * Mathf.Deg2Rad;
			return length;
		}

		// The point of a track's centre line at a distance along it (round the loop), and the heading there.
		static Vector3 TrackPose(float[] legs, float s, out float heading)
		{
			float r = legs[0], length = TrackLength(legs);
			s -= Mathf.Floor(s / length) * length;
			Vector3 p = Vector3.zero;
			heading = 0f;
			for (int i = 1; i < legs.Length; i += 2)
			{
				Vector3 dir = Quaternion.Euler(0f, heading, 0f) * Vector3.forward;
				if (s <= legs[i]) return p + dir * s;
				s -= legs[i];
				p += dir * legs[i];
				float arc = r * legs[i + 1] * Mathf.Deg2Rad;
				float turn = Mathf.Min(s, arc) / r * Mathf.Rad2Deg;
				Vector3 centre = p + Quaternion.Euler(0f, heading + 90f, 0f) * Vector3.forward * r;
				p = centre + Quaternion.Euler(0f, turn, 0f) * (p - centre);
				heading += turn;
				if (s <= arc) return p;
				s -= arc;
			}
			return p;
		}

		// A point beside the centre line: side is to the right of the heading.
		static Vector3 TrackPoint(float[] legs, float s, float side)
		{
			float heading;
			Vector3 p = TrackPose(legs, s, out heading);
			return p + Quaternion.Euler(0f, heading + 90f, 0f) * Vector3.forward * side;
		}

		// A box collider on a layer, its top at y.
		static GameObject TrackBox(string name, GameObject parent, Vector3 position, Vector3 size, int layer)
		{
			GameObject go = Build.Shown(name, parent);
			go.layer = layer;
			go.transform.position = position + new Vector3(0f, size.y * 0.5f, 0f);
			go.AddComponent<BoxCollider>().size = size;
			return go;
		}

		// A track: a road tile under each waypoint and posts along both sides; the lanes' paths and their detours, whose
		// dust road and outer posts show only when the detour is taken (else the posts across it stay); the start line
		// with the grid behind it; the cameras and the HUD, GameManager, AISpawner and the difficulty's obstacles.
		static void Race(string track, float[] legs)
		{
			int road = Build.Layer("NormalRoad"), dust = Build.Layer("DustRoad"), wall = Build.Layer("Wall"), gui = Build.Layer("Gui");
			float length = TrackLength(legs);
			int count = Mathf.RoundToInt(length / Spacing), detourStart = count / 2, detourEnd = detourStart + 3;
			float step = length / count;
			GameObject root = Build.Obj("track_" + track.Substring(5));
			GameObject detour = Build.Obj("DetourRoad", root), gate = Build.Obj("DetourGate", root);
			Vector3 tile = new Vector3(RoadWidth, 1f, RoadWidth), post = new Vector3(1f, 1.5f, 1f);
			for (int i = 0; i < count; i++)
			{
				bool detoured = i >= detourStart && i < detourEnd;
				TrackBox("road", root, TrackPoint(legs, i * step, 0f) - Vector3.up, tile, road).tag = "Road";
				TrackBox("wall", root, TrackPoint(legs, i * step, RoadWidth * 0.5f + 1f), post, wall);
				TrackBox("wall", detoured ? gate : root, TrackPoint(legs, i * step, -RoadWidth * 0.5f - 1f), post, wall);
				if (!detoured) continue;
				TrackBox("dust", detour, TrackPoint(legs, i * step, -DetourOut) - Vector3.up, tile, dust).tag = "Road";
				TrackBox("wall", detour, TrackPoint(legs, i * step, -DetourOut - RoadWidth * 0.5f - 1f), post, wall);
			}
			if (track == "race_ita")
			{
				GameObject sea = Build.Shown("sea_surface_01", root);
				sea.transform.position = new Vector3(0f, -3f, 0f);
				sea.transform.localScale = new Vector3(400f, 1f, 400f);
			}

			PathContainer[] paths = new PathContainer[Lanes.Length];
			PathAlternative[] alternatives = new PathAlternative[Lanes.Length];
			for (int j = 0; j < Lanes.Length; j++)
			{
				paths[j] = Build.Obj("Path" + j, root).AddComponent<PathContainer>();
				for (int i = 0; i < count; i++)
					paths[j].waypoints.Add(Build.Obj("wp" + i, paths[j].gameObject, TrackPoint(legs, i * step, Lanes[j])).transform);
				PathAlternative alt = alternatives[j] = Build.Obj("Detour" + j, root).AddComponent<PathAlternative>();
				alt.startIndex = detourStart;
				alt.continueIndex = detourEnd;
				for (int i = detourStart; i < detourEnd; i++)
					alt.waypoints.Add(Build.Obj("wp" + i, alt.gameObject, TrackPoint(legs, i * step, Lanes[j] - DetourOut)).transform);
				alt.activateObstacles = new GameObject[] { detour };
				alt.deactivateObstacles = new GameObject[] { gate };
			}
			detour.SetActive(false);

			float heading;
			Vector3 line = TrackPose(legs, step * 0.5f, out heading);
			GameObject start = Build.Obj("StartLine", root, line);
			start.layer = Build.Layer("StartSensor");
			BoxCollider startBox = start.AddComponent<BoxCollider>();
			startBox.isTrigger = true;
			startBox.center = new Vector3(0f, 1f, 0f);
			startBox.size = Mathf.Abs(Mathf.Cos(heading * Mathf.Deg2Rad)) > 0.7f ? new Vector3(RoadWidth + 4f, 4f, 1f) : new Vector3(1f, 4f, RoadWidth + 4f);
			start.AddComponent<StartDetector>();
			GameObject grid = Build.Obj("SpawnSet", root);
			SpawnSet spawnSet = grid.AddComponent<SpawnSet>();
			for (int k = 0; k < 6; k++)
			{
				float s = step * 0.5f - 4f - 7f * (k / 2);
				GameObject point = Build.Obj("SpawnPoint" + (k + 1), grid, TrackPoint(legs, s, Lanes[k % 2]));
				TrackPose(legs, s, out heading);
				point.transform.rotation = Quaternion.Euler(0f, heading, 0f);
				if (k < 2) spawnSet.SpawnPoints12.Add(point);
			}
			Build.Obj("CarShadowDirection").transform.rotation = Quaternion.Euler(60f, 30f, 0f);

			Camera cam = MainCamera(false, 5f, ~(1 << Build.Layer("Menu") | 1 << gui));
			cam.transform.position = line + new Vector3(0f, 3f, 0f);
			cam.gameObject.AddComponent<CameraFollow>();
			Camera guiCam = GuiCamera();
			// The frame-rate counter, top left.
			GameObject fps = Build.Obj("HUDFPS");
			fps.transform.position = new Vector3(0.02f, 0.98f, 0f);
			fps.AddComponent<HUDFPS>();
			guiCam.transform.position = Prefabs.HudPlace + new Vector3(0f, 0f, -10f);

			// The HUD: the speed and nitro bars, the nitro button (its holder plays the nitro-full warning), pause, the place.
			GameObject hud = Prefabs.HudRoot("Hud", Vector3.zero);
			Build.Shown("gui_speed_bar", Build.Obj("gui_speed", hud, new Vector3(-150f, -120f, 0f)));
			GameObject nitro = Build.Obj("gui_nitro", hud, new Vector3(150f, -120f, 0f));
			Animation warn = nitro.AddComponent<Animation>();
			warn.playAutomatically = false;
			warn.clips.Add(Build.Clip("gui_nitro_warn", 1f));
			Build.Shown("gui_nitro_bar", nitro);
			Build.Text("gui_racePos", hud, new Vector3(-180f, 130f, 0f));
			GameManager manager = Build.Obj("GameManager").AddComponent<GameManager>();
			manager.btnNitro = Build.Quad("gui_nitro", nitro, Vector3.zero, new Vector3(70f, 70f, 1f)).AddComponent<GuiButton>();
			manager.btnPause = Build.Quad("gui_pause", hud, new Vector3(180f, 130f, 0f), new Vector3(40f, 40f, 1f)).AddComponent<GuiButton>();
			manager.btnNitro.guiCamera = manager.btnPause.guiCamera = manager.guiCamera = guiCam;
			manager.guiParent = hud.transform;
			manager.renderTextureOutput = Build.Shown("RenderTextureOutput", hud);

			AISpawner spawner = Build.Obj("AISpawner").AddComponent<AISpawner>();
			spawner.spawnPointsSets = new Transform[] { grid.transform };
			spawner.AIPrefabs = new GameObject[8];
			for (int i = 0; i < spawner.AIPrefabs.Length; i++) spawner.AIPrefabs[i] = (GameObject)Resources.Load("Race/Prefabs/AICars/ai_car_" + (i + 1));
			spawner.playerCamera = cam;
			spawner.paths = paths;
			spawner.alternatives = alternatives;

			// Cones by the inner lane: easy takes all three away, medium two, hard one.
			GameObject[] cones = new GameObject[3];
			for (int k = 0; k < cones.Length; k++) cones[k] = TrackBox("cone", root, TrackPoint(legs, (k + 1) * count / 4 * step, 7f), post, wall);
			ObstaclesRemover remover = Build.Obj("ObstaclesRemover").AddComponent<ObstaclesRemover>();
			remover.easyObstacles = cones;
			remover.mediumObstacles = new GameObject[] { cones[0], cones[1] };
			remover.hardObstacles = new GameObject[] { cones[0] };
		}
	}
}
