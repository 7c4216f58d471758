// The cars: the player's car prefabs and their parts, and the car body that the race's AI cars share.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		static readonly string[] Wheels = { "wheel_fl", "wheel_fr", "wheel_bl", "wheel_br" };
		const string CarParts = "Race/Prefabs/PlayerCars/";

		static void RegisterCars()
		{
			for (int car = 1; car <= 5; car++)
			{
				int n = car;
				Engine.Assets[CarParts + "car_" + n] = delegate { return PlayerCar("car_" + n); };
				Engine.Assets[CarParts + "car_" + n + "_pose"] = delegate { GameObject pose = Build.Obj("car_" + n + "_pose"); Build.Shown("mesh", pose); return pose; };
				Engine.Assets[CarParts + "airleron_car" + n + "_default"] = delegate { return Part("airleron_car" + n + "_default", new Vector3(1.4f, 0.1f, 0.4f)); };
				for (int p = 1; p <= 4; p++)
				{
					int q = p;
					Engine.Assets[CarParts + "exhaust_" + n + "_" + q] = delegate { return Part("exhaust_" + n + "_" + q, new Vector3(0.5f, 0.2f, 0.3f)); };
				}
			}
			for (int p = 1; p <= 4; p++)
			{
				int q = p;
				Engine.Assets[CarParts + "engine_front_" + q] = delegate { return Part("engine_front_" + q, new Vector3(0.6f, 0.4f, 0.6f)); };
				Engine.Assets[CarParts + "airleron_" + q] = delegate { return Part("airleron_" + q, new Vector3(1.4f, 0.2f, 0.4f)); };
			}
			Engine.Assets[CarParts + "wheel_1"] = delegate { return Part("wheel_1", new Vector3(0.3f, 0.6f, 0.6f)); };
			Engine.Assets[CarParts + "wheel_1_hd"] = delegate { return Part("wheel_1_hd", new Vector3(0.3f, 0.6f, 0.6f)); };
			Engine.Assets["Race/Prefabs/PlayerPointer"] = delegate
			{
				GameObject pointer = Build.Obj("PlayerPointer");
				Build.Shown("arrow", pointer).AddComponent<Animation>().clip = Build.Clip("pointer", 1f);
				return pointer;
			};
			// Where the race camera looks from and at, behind and above the car.
			Engine.Assets["Race/Prefabs/cameraLook"] = delegate { return Build.Obj("cameraLook", null, new Vector3(0f, 1f, 3f)); };
			Engine.Assets["Race/Prefabs/cameraPos"] = delegate { return Build.Obj("cameraPos", null, new Vector3(0f, 3f, -6f)); };
			foreach (string effect in new string[] { "DustTrail", "Sparks" })
			{
				string e = effect;
				Engine.Assets["Race/Prefabs/Effects/" + e] = delegate { GameObject go = Build.Obj(e); go.AddComponent<ParticleEmitter>(); return go; };
			}
		}

		// A part with its renderer on the root, a box of that size.
		static GameObject Part(string name, Vector3 size)
		{
			GameObject go = Build.Shown(name, null);
			go.GetComponent<MeshFilter>().mesh.bounds = new Bounds(Vector3.zero, size);
			return go;
		}

		// The player's car: the body with the dummies where CustomCarUtils puts the parts (the wheels come from wheel_1).
		static GameObject PlayerCar(string name)
		{
			GameObject car = CarBody(name, typeof(PlayerCarController), false);
			for (int i = 1; i <= 5; i++) Build.Obj("airleron_" + i, car, new Vector3(0f, 1.1f, -1.8f));
			for (int i = 1; i <= 4; i++) Build.Obj("engine_front_" + i, car, new Vector3(0f, 0.9f, 1.2f));
			Build.Obj("exhaust", car, new Vector3(0.4f, 0.3f, -2.1f));
			return car;
		}

		// The body every car shares: rigidbody and engine sound on the root, the "mesh" renderer (material 1 is the
		// headlights), ChassisColliders/Base on layer Car, the Nitro animation, the sensors and the four wheel dummies with
		// their WheelCollider; an AI car has its wheel models in the prefab, the player's gets them from its parts.
		public static GameObject CarBody(string name, Type controller, bool wheelModels)
		{
			GameObject car = Build.Obj(name);
			car.layer = Build.Layer("Car");
			car.AddComponent<Rigidbody>().mass = 1500f;
			car.AddComponent<AudioSource>().playOnAwake = false;
			GameObject mesh = Build.Shown("mesh", car);
			mesh.GetComponent<MeshFilter>().mesh.bounds = new Bounds(new Vector3(0f, 0.7f, 0f), new Vector3(1.8f, 1f, 4f));
			mesh.renderer.sharedMaterials = new Material[] { new Material(), new Material() };
			GameObject chassis = Build.Obj("ChassisColliders", car);
			Build.Obj("Base", chassis, new Vector3(0f, 0.7f, 0f)).AddComponent<BoxCollider>().size = new Vector3(1.8f, 1f, 4f);
			Animation nitro = Build.Shown("Nitro", car).AddComponent<Animation>();
			nitro.playAutomatically = false;
			foreach (string clip in new string[] { "intro", "idle", "outro" }) nitro.clips.Add(Build.Clip(clip, 0.5f));
			GameObject sensors = Build.Obj("Sensors", car);
			foreach (string sensor in new string[] { "Front", "SideLeft", "SideRight" })
			{
				float x = sensor == "SideLeft" ? -1.5f : sensor == "SideRight" ? 1.5f : 0f;
				GameObject s = Build.Obj(sensor, sensors, new Vector3(x, 0.7f, sensor == "Front" ? 3.5f : 0f));
				BoxCollider box = s.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = sensor == "Front" ? new Vector3(1.8f, 1f, 3f) : new Vector3(1.2f, 1f, 4f);
				s.AddComponent<CarSensor>().isFrontSensor = sensor == "Front";
				// The front sensor looks for cars only: on the Default layer, which the race scenes keep from walls, roads and
				// the start line.
				if (sensor == "Front") s.layer = 0;
			}
			for (int i = 0; i < Wheels.Length; i++)
			{
				GameObject wheel = Build.Obj(Wheels[i], car, new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1.3f : -1.3f));
				Build.Obj("WheelCollider", wheel).AddComponent<WheelCollider>();
				if (wheelModels) Build.Shown("wheel", wheel).GetComponent<MeshFilter>().mesh.bounds = new Bounds(Vector3.zero, new Vector3(0.3f, 0.6f, 0.6f));
			}
			// The engine and brakes, per kilogram of the car (the player's controller makes its car 4000 kg), that give the
			// plain car model a race pace.
			GenericCarController c = (GenericCarController)car.AddComponent(controller);
			float mass = controller == typeof(PlayerCarController) ? 4000f : car.rigidbody.mass;
			c.engineTorque = 6f * mass;
			c.brakeForce = 3f * mass;
			// The path list the inspector keeps, empty until the race gives the car its paths.
			((AICarController)c).waypointPaths = new List<PathContainer>();
			return car;
		}
	}
}
