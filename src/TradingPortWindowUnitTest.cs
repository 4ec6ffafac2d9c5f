/*
 * Stress-tests the trading port window from coroutines. An endless loop starts a new cycle every
 * 0.3 seconds. Each cycle generates a random trade order, queues the window, waits, closes the
 * window and logs success.
 */
using UnityEngine;
using System.Collections;

public class TradingPortWindowUnitTest : MonoBehaviour
{
    public void StartTest()
    {
        CustomLogger.DebugLogger.Log(this, "Start test", CustomLogger.LogColor.Blue);
        StartCoroutine(OpenWindowsWithDelay());
    }

    /// <summary>
    /// Never ends by itself. It runs until the object is deactivated or destroyed, or until its
    /// coroutines are stopped.
    /// </summary>
    private IEnumerator OpenWindowsWithDelay()
    {
        while (true)
        {
            StartCoroutine(OpenWindowWithDelay());
            
            // Each cycle spends 0.4 seconds waiting, so with a new cycle every 0.3 seconds two
            // cycles overlap. One can queue a window while another's window is still open.
            yield return new WaitForSeconds(0.3f);
        }
    }

    private IEnumerator OpenWindowWithDelay()
    {
        int iter = 0;
        // With a bound of 1, the body runs once per coroutine.
        while (iter < 1)
        {
            yield return new WaitForSeconds(0.2f);

            //Create
            TradeOrderManager.instance.GenerateRandomTradeOrderData();

            //open
            WindowManager.instance.AddWindowToQueue<TradingPortWindow>(WindowPriority.OverOtherWindows, null);
            var wind = WindowManager.instance.GetWindow<TradingPortWindow>();

            yield return new WaitForSeconds(0.2f);

            //close
            if (wind)
                wind.CloseWindow(false);

            iter++;
        }

        // Logs once per cycle, so the success message repeats about every 0.3 seconds.
        ResultOfTest();
    }

    private void ResultOfTest()
    {
        CustomLogger.DebugLogger.Log(this, "Test was succesful", CustomLogger.LogColor.Blue);
    }
}
