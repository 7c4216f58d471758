/*
 * Numbers six part types from zero; the trailing COUNT value equals six.
 */
using UnityEngine;

public enum PartType
{
	SKIN_CHASSIS = 0,
	HEADLIGHTS,
	FRONT_ENGINE,
	EXHAUST_PIPES,
	AIRLERON,
	WHEEL,
	COUNT
}
