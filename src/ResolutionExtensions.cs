/*
 * Compares resolutions by width and height only, and both must pass. So 1920x1080 is neither
 * greater nor less than 1600x1200.
 */
using UnityEngine;

public static class ResolutionExtensions {

	public static bool GreaterOrEqualThan(this Resolution _this, Resolution resolution)
	{
		return _this.width >= resolution.width && _this.height >= resolution.height;
	}

	public static bool LessOrEqualThan(this Resolution _this, Resolution resolution)
	{
		return _this.width <= resolution.width && _this.height <= resolution.height;
	}

	public static bool EqualTo(this Resolution _this, Resolution resolution)
	{
		return (_this.width == resolution.width && _this.height == resolution.height);
	}
}
