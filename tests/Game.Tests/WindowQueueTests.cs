using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class WindowQueueTests
{
	// the queue's window types, the head marked * when it is on screen
	static string Queue() => string.Join(",", WindowManager.instance.WindowsQueue.Select((w, i) => w.Type.Name + (i == 0 && w.Window.gameObject.activeSelf ? "*" : "")));

	[Fact]
	public void WindowsQueueByPriorityOneShownAtATimeAndBrokenOnesAreDropped()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		var wm = WindowManager.instance;
		wm.ClearQueue();
		Assert.False(InterfaceManager.instance.isHide);

		wm.AddWindowToQueue<SettingsWindow>(WindowPriority.Normal);
		wm.AddWindowToQueue<TravelWindow>(WindowPriority.Low);
		wm.AddWindowToQueue<StockWindow>(WindowPriority.EndOfQueue);
		wm.AddWindowToQueue<AchivementWindow>(WindowPriority.High);
		Assert.Equal("AchivementWindow*,SettingsWindow,TravelWindow,StockWindow", Queue());
		Assert.Equal(wm.GetWindow<AchivementWindow>().InterfaceState != InterfaceState.Full, InterfaceManager.instance.isHide);

		wm.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, new Hashtable { { "title", "t" }, { "message", "m" } });
		Assert.StartsWith("SimpleWindow*,AchivementWindow,", Queue());

		// a window that fails to open is closed and the next one opens
		wm.AddWindowToQueue<PromoWindow>(WindowPriority.OverOtherWindows, new Hashtable());
		Assert.StartsWith("SimpleWindow*,AchivementWindow", Queue());

		// a destroyed window's entry is dropped from the queue
		Object.DestroyImmediate(wm.GetWindow<StockWindow>().gameObject);
		wm.AddWindowToQueue<ShipWindow>(WindowPriority.EndOfQueue);
		Assert.DoesNotContain("StockWindow", Queue());

		wm.WindowsQueue[0].Window.CloseWindow();
		Assert.StartsWith("AchivementWindow*,", Queue());
		for (int i = 0; i < 9 && !wm.IsQueueEmpty(); i++) wm.WindowsQueue[0].Window.CloseWindow();
		Assert.True(wm.IsQueueEmpty());
		Assert.False(InterfaceManager.instance.isHide);
	}
}
