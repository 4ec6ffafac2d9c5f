/*
 * Stress-tests the daily quest window from a coroutine by regenerating quests, then opening and
 * closing the window over and over. It logs a message at the start and another once every cycle
 * has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyQuestUnitTest : MonoBehaviour
{
    public void StartTest()
    {
        CustomLogger.DebugLogger.Log(this, "Start test", CustomLogger.LogColor.Blue);
        StartCoroutine(OpenWindowWithDelay());
    }

    private IEnumerator OpenWindowWithDelay()
    {
        int iter = 0;
        // Three outer rounds of 100 inner cycles give 300 open and close cycles. Each cycle waits
        // two seconds, so a full run takes about 600 seconds.
        while (iter < 3)
        {
            int iterForColls = 0;
            //Loop for create, open and close
            while (iterForColls < 100)
            {
                DailyQuestManager.instance.GenerateQuests();

                //open
                WindowManager.instance.AddWindowToQueue<DailyQuestWindow>(WindowPriority.OverOtherWindows, null);
                // The window is fetched straight after it is queued. The check before closing
                // skips the close when no window comes back.
                var wind = WindowManager.instance.GetWindow<DailyQuestWindow>();

                yield return new WaitForSeconds(1f);

                //close
                if(wind)
                    wind.CloseWindow(false);

                yield return new WaitForSeconds(1f);

                iterForColls++;
            }

            iter++;
        }

        // Reached only after all 300 cycles; nothing is verified, so success here means the loop
        // ran to the end.
        ResultOfTest();
    }

    private void ResultOfTest()
    {
        CustomLogger.DebugLogger.Log(this, "Test was succesful", CustomLogger.LogColor.Blue);
    }
}
