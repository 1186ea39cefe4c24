using UnityEngine;

public class ScreenManager : Singleton<ScreenManager>
{
	/// <summary>
	/// Points the 2D camera at the given part of the screen, in pixels.
	/// </summary>
	public void Update2DCameras (int x, int y, int width, int height)
	{
		Camera camera = Camera.main;
		if (camera != null)
			camera.pixelRect = new Rect (x, y, width, height);
	}
}
