using UnityEngine;

/// <summary>
/// Tests of the device model and the graphics chip, for the fixes some devices need. Names are
/// compared in lower case.
/// </summary>
public class DeviceInfo
{
	/// <summary>
	/// True when the device model, as SystemInfo gives it, is the one named, e.g. "motorola milestone".
	/// </summary>
	public static bool isDeviceOfType(string model)
	{
		return SystemInfo.deviceModel.ToLower() == model.ToLower();
	}
	
	/// <summary>
	/// True when the graphics chip is of the vendor and model named, e.g. "adreno" and "205".
	/// </summary>
	public static bool isGPUOfType(string vendor, string model)
	{
		string gpu = GraphicsDevice();
		return gpu.Contains(vendor.ToLower()) && gpu.Contains(model.ToLower());
	}
	
	/// <summary>
	/// True when the graphics chip belongs to the family named, e.g. "nvidia" or "mali".
	/// </summary>
	public static bool isGPUOfGlobalType(string type)
	{
		return GraphicsDevice().Contains(type.ToLower());
	}
	
	// The chip family may be named by the vendor string or only by the device name.
	private static string GraphicsDevice()
	{
		return (SystemInfo.graphicsDeviceVendor + " " + SystemInfo.graphicsDeviceName).ToLower();
	}
}
