/*
 * Holds the static catalogue of car customization parts and the lookups that convert between a
 * part and its position among parts of the same type. A part's per-type index is its order in the
 * parts array among entries of that type. The order of entries therefore matters to every lookup
 * and to the default parts built from them.
 */
using UnityEngine;

public class PartsListData
{
    /// <summary>
    /// Entries of each type are listed together, and each id equals its array position.
    /// </summary>
    public static CarPart[] parts =
    {
        // Skin Chassis
        new CarPart(0, PartType.SKIN_CHASSIS, -1, 1, "color_1"),
        new CarPart(1, PartType.SKIN_CHASSIS, -1, 2, "color_2"),
        new CarPart(2, PartType.SKIN_CHASSIS, -1, 3, "color_3"),
        new CarPart(3, PartType.SKIN_CHASSIS, -1, 4, "color_4"),
        new CarPart(4, PartType.SKIN_CHASSIS, -1, 5, "color_5"),
        // Headlights
        new CarPart(5, PartType.HEADLIGHTS, -1, 1, string.Empty),
        new CarPart(6, PartType.HEADLIGHTS, -1, 2, "headlights_1"),
        new CarPart(7, PartType.HEADLIGHTS, -1, 3, "headlights_2"),
        new CarPart(8, PartType.HEADLIGHTS, -1, 4, "headlights_3"),
        new CarPart(9, PartType.HEADLIGHTS, -1, 5, "headlights_4"),
        // Front Engine
        new CarPart(10, PartType.FRONT_ENGINE, 1, 1, "engine_front_1_diffuse_1"),
        new CarPart(11, PartType.FRONT_ENGINE, 2, 1, "engine_front_2_diffuse_1"),
        new CarPart(12, PartType.FRONT_ENGINE, 3, 1, "engine_front_3_diffuse_1"),
        new CarPart(13, PartType.FRONT_ENGINE, 4, 1, "engine_front_4_diffuse_1"),
        // Exhaust Pipes
        new CarPart(14, PartType.EXHAUST_PIPES, 1, 0, "exhaust_1"),
        new CarPart(15, PartType.EXHAUST_PIPES, 2, 0, "exhaust_2"),
        new CarPart(16, PartType.EXHAUST_PIPES, 3, 0, "exhaust_3"),
        new CarPart(17, PartType.EXHAUST_PIPES, 4, 0, "exhaust_4"),
        // Air Leron
        new CarPart(18, PartType.AIRLERON, -1, -1, string.Empty),
        new CarPart(19, PartType.AIRLERON, 1, 1, "airleron_1"),
        new CarPart(20, PartType.AIRLERON, 2, 1, "airleron_2"),
        new CarPart(21, PartType.AIRLERON, 3, 1, "airleron_3"),
        new CarPart(22, PartType.AIRLERON, 4, 1, "airleron_4"),
        // Wheel
        new CarPart(23, PartType.WHEEL, 1, 5, "wheel_1_diffuse_5"),
        new CarPart(24, PartType.WHEEL, 1, 1, "wheel_1_diffuse_1"),
        new CarPart(25, PartType.WHEEL, 1, 2, "wheel_1_diffuse_2"),
        new CarPart(26, PartType.WHEEL, 1, 3, "wheel_1_diffuse_3"),
        new CarPart(27, PartType.WHEEL, 1, 4, "wheel_1_diffuse_4"),
    };
	
    /// <summary>
    /// All five share id 18 and defaultIdx 5 and differ only in prefabIdx and icon name.
    /// </summary>
    public static CarPart[] defaultCarAirlerons = 
    {
        new CarPart(18, PartType.AIRLERON, 1, 1, "car_airleron_1_default", 5),
        new CarPart(18, PartType.AIRLERON, 2, 1, "car_airleron_2_default", 5),
        new CarPart(18, PartType.AIRLERON, 3, 1, "car_airleron_3_default", 5),
        new CarPart(18, PartType.AIRLERON, 4, 1, "car_airleron_4_default", 5),
        new CarPart(18, PartType.AIRLERON, 5, 1, "car_airleron_5_default", 5),
    };

    /// <summary>
    /// C# static initializers run in textual order, so parts is already filled when these lookups
    /// run. The null slots have no default part.
    /// </summary>
    public static CarPart[] defaultParts =
    {
        GetPartTypeWithIdx(PartType.SKIN_CHASSIS, 0),
        GetPartTypeWithIdx(PartType.HEADLIGHTS, 0),
        null,
        null,
        null,
        GetPartTypeWithIdx(PartType.WHEEL, 0),
    };

    public static System.Nullable<float>[] partTypeCarRotation = 
    { null, 15, 22, 62, 54, 297 };

    /// <summary>
    /// Returns the n-th part of the given type, counting from zero in array order, or null when
    /// that type has fewer parts. Example: HEADLIGHTS with index 1 returns the part with id 6.
    /// </summary>
    public static CarPart GetPartTypeWithIdx(PartType partType, int partTypeIndex)
    {
        int idx = 0;
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i].type == partType)
            {
                if (idx == partTypeIndex)
                {
                    return parts[i];
                }
                idx++;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts the parts of one type; for example, WHEEL gives 5.
    /// </summary>
    public static int GetPartTypeCount(PartType partType)
    {
        int idx = 0;
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i].type == partType)
            {
                idx++;
            }
        }
        return idx;
    }

    /// <summary>
    /// Reverse of GetPartTypeWithIdx. CarPart does not overload ==, so this compares references and
    /// returns -1 for a separate object even when its fields are equal. Example: the part with id
    /// 25 gives 2.
    /// </summary>
    public static int GetPartIdx(CarPart carPart)
    {
        int idx = 0;
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i].type == carPart.type)
            {
                if (parts[i] == carPart)
                {
                    return idx;
                }
                idx++;
            }
        }
        return -1;
    }
}

public class CarPart
{
    public int id;
    public int prefabIdx;
    public int skinIdx;
    public PartType type = PartType.FRONT_ENGINE;
    public string iconName;
    /// <summary>
    /// Stays -1 unless the constructor is given a value; in this catalogue only the default
    /// airleron entries set it.
    /// </summary>
    public int defaultIdx;

    public CarPart()
    {
    }

    public CarPart( int _id, PartType _type, int _prefabIdx, int _skinIdx, string _iconName, int _defaultIdx = -1 )
    {
        id = _id;
        type = _type;
        prefabIdx = _prefabIdx;
        skinIdx = _skinIdx;
        iconName = _iconName;
        defaultIdx = _defaultIdx;
    }

    /// <summary>
    /// Copies all six fields. The copy still does not match its source in GetPartIdx, because that
    /// lookup compares references.
    /// </summary>
    public void CopyFrom(CarPart otherPart)
    {
        id = otherPart.id;
        prefabIdx = otherPart.prefabIdx;
        type = otherPart.type;        
        skinIdx = otherPart.skinIdx;
        iconName = otherPart.iconName;
        defaultIdx = otherPart.defaultIdx;
    }
    public override string ToString()
    {
        return "Custom part info: type:" + type + ",  id:" + id + ",  prefabIdx:" + prefabIdx + ",  skinIdx:" + skinIdx + " defaultIdx: " + defaultIdx + " iconName: " + iconName;
    }
}
