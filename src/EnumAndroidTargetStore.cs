/*
 * Enumerates two Android store targets: a general store and Samsung's.
 */
using UnityEngine;

public enum EnumAndroidTargetStore
{
	ANDROID_STORE,
	SAMSUNG_STORE,
}
